using Autofac;
using Easy.MessageHub;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using RouterStandIn;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace RouterGuard.Tests
{
    /// <summary>
    /// Router jobs share the local app-data folder of the tests, so they run one after another.
    /// </summary>
    [CollectionDefinition("Router", DisableParallelization = true)]
    public class RouterCollection
    {
    }

    /// <summary>
    /// The Windows credential store does not exist here, so the tests hand the services this
    /// in-memory store in place of PasswordVaultService.
    /// </summary>
    internal class TestCredentialStore : ICredentialStorageService
    {
        private readonly Dictionary<string, (string User, string Password, string Comment)> _credentials = new();

        public bool RestoreCredentials(string contextName, out string userName, out string password) =>
            RestoreCredentials(contextName, out userName, out password, out _);

        public bool RestoreCredentials(string contextName, out string userName, out string password, out string comment)
        {
            var found = _credentials.TryGetValue(contextName ?? "", out var entry);
            (userName, password, comment) = entry;
            return found;
        }

        public void StoreCredentials(string contextName, string userName, string password, string comment = null) =>
            _credentials[contextName] = (userName, password, comment);

        public void DeleteCredentials(string contextName) => _credentials.Remove(contextName);
    }

    /// <summary>
    /// A stand-in router on its own loopback address, and the program's services wired as
    /// Bootstrapper wires them (less the ones that need WPF).
    /// </summary>
    internal sealed class RouterHarness : IDisposable
    {
        private static int _lastAddress = 10;

        public Router Router { get; } = new();
        public IPAddress Address { get; }
        public IMessageHub Hub { get; } = new MessageHub();
        public IContainer Container { get; }
        public AppSettings AppSettings { get; }
        public TestCredentialStore Credentials { get; } = new();
        public FritzBox Device { get; private set; }

        /// <param name="routerLog">Called by the router after each answer is made and before it is sent.</param>
        public RouterHarness(string firmware, Action<string> routerLog = null)
        {
            // The stand-in router shares this process's thread pool with the program's blocking calls.
            ThreadPool.SetMinThreads(32, 32);
            Address = IPAddress.Parse("127.0.1." + Interlocked.Increment(ref _lastAddress));
            Router.Start(new RouterOptions { Address = Address, Firmware = firmware, Log = routerLog });
            AppSettings = new AppSettings(Path.Combine(Path.GetTempPath(), $"RouterGuard.Tests.{Address}.json"))
            {
                ScamNumberEndpoint = $"http://{Address}/rog-sn"
            };

            var builder = new ContainerBuilder();
            builder.RegisterInstance(TestSupport.Log).ExternallyOwned();
            builder.RegisterInstance(Hub).ExternallyOwned();
            builder.RegisterInstance(TestSupport.AppInformation).ExternallyOwned();
            builder.RegisterInstance(AppSettings).ExternallyOwned();
            builder.RegisterType<TelemetryService>().SingleInstance().AsSelf();
            builder.RegisterType<DeviceSearchService>().SingleInstance().As<IStartable>().AsSelf();
            builder.RegisterType<StorageService>().SingleInstance().As<IStartable>().AsSelf();
            builder.RegisterType<ActiveFritzBoxService>().SingleInstance().As<IStartable>().AsSelf();
            builder.RegisterType<PowerModeService>().SingleInstance().As<IStartable>().AsSelf();
            builder.RegisterType<CallResponseStorageService>().SingleInstance().As<IStartable>().AsSelf();
            builder.RegisterType<DataService>().SingleInstance().As<IStartable>().AsSelf();
            builder.RegisterInstance(Credentials).As<ICredentialStorageService>();
            builder.RegisterType<ScamNumberService>().SingleInstance().As<IStartable>().AsSelf();
            Container = builder.Build();
        }

        public DataService Data => Container.Resolve<DataService>();
        public ActiveFritzBoxService Active => Container.Resolve<ActiveFritzBoxService>();

        /// <summary>
        /// The login as the login page does it: the device from its address, made active, the
        /// credentials stored, storage opened and the first session id handed on.
        /// </summary>
        public SessionIdResult LogIn(string password = "secret")
        {
            Device = FritzBox.CreateDeviceAsync(TestSupport.Log, Address, Constants.TR64DefaultPort).Result;
            Hub.Publish(new SetActiveFritzBox(Device));
            Credentials.StoreCredentials(Device.UDN, "admin", password);
            Hub.Publish(new Connect(Device.UDN, new List<IPAddress>()));
            var user = "admin";
            var result = HttpFritzBoxConnector.GetSessionId(ref user, password, Address.ToString());
            Hub.Publish(new UpdateSessionId(result.SessionId));
            return result;
        }

        /// <summary>
        /// Logs in and waits until the first poll has delivered every group of data.
        /// </summary>
        public void LogInAndPoll()
        {
            var log = Hub.Record<LogRefreshed>();
            var data = Hub.Record<DataRefreshed>();
            var update = Hub.Record<IsFirmwareUpdateAvailableChanged>();
            Assert.Equal(SessionIdResult.SessionIdStatus.Success, LogIn().Status);
            WaitUntil(() => log.Count > 0 && update.Count > 0 && data.Select(x => x.DataType).Distinct().Count() == 5);
        }

        public static void WaitUntil(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for the router job");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            Hub.Publish(new StopRefreshingFritzBoxData(false));
            Router.Dispose();
        }
    }
}
