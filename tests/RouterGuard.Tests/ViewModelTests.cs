/*
 * Resolves the real view models in a child lifetime scope of the harness container and drives them
 * through their commands and properties. It then checks the messages they publish, what storage
 * holds and the state of the harness router. The language and the main view model are set up so
 * that no window is needed, and a module initializer points the load of the WPF assembly at a file
 * next to the tests. The tests share the "Router" collection with the job tests, so they never run
 * alongside them.
 */
using AbLanguage;
using Autofac;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Model.Settings;
using RouterGuard.Services;
using RouterGuard.ViewModel.ViewModels;
using RouterGuard.ViewModel.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using Xunit;

namespace RouterGuard.Tests
{
    /// <summary>
    /// The view-model jobs, with the view models resolved from the harness's container as
    /// Bootstrapper registers them.
    /// </summary>
    [Collection("Router")]
    public class ViewModelTests
    {
        /// <summary>
        /// The dialog messages carry WPF's MessageBoxResult; the tests load the stand-in of its
        /// assembly when the runtime asks for it.
        /// </summary>
        [ModuleInitializer]
        internal static void LoadPresentationFrameworkStandIn() => AssemblyLoadContext.Default.Resolving += (context, name) =>
            name.Name == "PresentationFramework" ? context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "PresentationFramework.dll")) : null;

        /// <summary>
        /// Each test gets its own scope and disposes it with using, so the SingleInstance view
        /// models last only for that test and listen on that harness's hub.
        /// </summary>
        private static ILifetimeScope ViewModels(RouterHarness harness) => harness.Container.BeginLifetimeScope(builder =>
        {
            // Without a translation file every text is its key; the rows read it from
            // AbstractApplication.Language, which the start-up sets.
            var language = new Language("none");
            // A process-wide static set by reflection; every test sets it again to an equal empty
            // language.
            Type.GetType("AbDefault.AbstractApplication, AbDefault").GetProperty("Language").SetValue(null, language);
            builder.RegisterInstance(language).ExternallyOwned();
            // MainViewModel takes the WPF dispatcher, which does not exist here; the pages only hand
            // on its SelectViewCommand, so an instance without its constructor stands in.
            builder.RegisterInstance((MainViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainViewModel)));
            // SingleInstance within the scope, so a test and any view model resolving the same
            // page share one instance.
            builder.RegisterType<LoginViewModel>().SingleInstance();
            builder.RegisterType<DashboardViewModel>().SingleInstance();
            builder.RegisterType<FritzBoxSettingsViewModel>().SingleInstance();
            builder.RegisterType<NotificationOverviewViewModel>().SingleInstance();
            builder.RegisterType<WifiOverviewViewModel>().SingleInstance();
            builder.RegisterType<DeviceWhitelistSettingsViewModel>().SingleInstance();
        });

        [Fact]
        public void LoginByAddressReportsWrongPasswordThenConnects()
        {
            using var harness = new RouterHarness("7.57");
            using var scope = ViewModels(harness);
            var login = scope.Resolve<LoginViewModel>();
            var states = harness.Hub.Record<LoginStateChanged>();
            var connects = harness.Hub.Record<Connect>();
            var views = harness.Hub.Record<SwitchView>();
            var udn = harness.Router.Data.Udn;

            login.IpAddress = harness.Address.ToString();
            login.UserName = "admin";
            login.Password = "wrong";
            login.LoginCommand.Execute(null);
            // Each attempt publishes two LoginStateChanged messages, true and then false, so a
            // count of 2 marks the end of the first attempt.
            RouterHarness.WaitUntil(() => states.Count == 2);
            Assert.True(login.IsCredentialError);
            // The model name is read even though the login fails, and neither a Connect nor stored
            // credentials follow.
            Assert.Equal("FRITZ!Box 7590", login.ModelName);
            Assert.Empty(connects);
            Assert.False(harness.Credentials.RestoreCredentials(udn, out _, out _));

            login.Password = "secret";
            login.LoginCommand.Execute(null);
            RouterHarness.WaitUntil(() => states.Count == 4);
            Assert.False(login.IsCredentialError);
            Assert.Equal(new[] { true, false, true, false }, states.Select(x => x.IsLoggingIn));
            Assert.True(harness.Active.IsConnected);
            Assert.Equal(ServiceState.Started, harness.Data.ServiceState);
            Assert.Equal(udn, connects.Single().UDN);
            Assert.Contains(views, x => x.View == ViewNames.MainView && x.ViewContainer == ViewContainer.MainWindow);
            // Only the successful login stores the credentials and records the address as the
            // connected device.
            Assert.True(harness.Credentials.RestoreCredentials(udn, out var user, out var password) && user == "admin" && password == "secret");
            Assert.Equal(harness.Address.ToString(), harness.AppSettings.ConnectedDevice.IPAddress);
        }

        [Fact]
        public void StoredConnectionIsLoggedInOnlyWithStoredCredentials()
        {
            using var harness = new RouterHarness("8.02");
            using var scope = ViewModels(harness);
            var login = scope.Resolve<LoginViewModel>();
            var states = harness.Hub.Record<LoginStateChanged>();
            var sessions = harness.Hub.Record<UpdateSessionId>();
            var udn = harness.Router.Data.Udn;
            var connection = new FritzBoxConnection("FRITZ!Box 7590", harness.Address.ToString(), udn);

            // Without credentials the router is only made active, and the form waits for the password.
            harness.Hub.Publish(new ConnectToStoredConnection(connection));
            RouterHarness.WaitUntil(() => states.Count == 2);
            Assert.Equal(udn, harness.Active.UDN);
            Assert.Empty(sessions);
            Assert.False(login.IsManualLogin);

            // Once credentials are stored, the same message logs in fully and fills UserName from
            // the store.
            harness.Credentials.StoreCredentials(udn, "admin", "secret");
            harness.Hub.Publish(new ConnectToStoredConnection(connection));
            RouterHarness.WaitUntil(() => states.Count == 4);
            Assert.True(harness.Active.IsConnected);
            Assert.NotEmpty(sessions);
            Assert.Equal("admin", login.UserName);
        }

        [Fact]
        public void DashboardCountsAvailableSettingsNotAtRecommendationAndNotIgnored()
        {
            using var harness = new RouterHarness("7.57");
            using var scope = ViewModels(harness);
            var dashboard = scope.Resolve<DashboardViewModel>();
            var settingsPage = scope.Resolve<FritzBoxSettingsViewModel>();
            var storage = harness.Container.Resolve<StorageService>();
            BoolSetting Setting(SettingType type, bool value)
            {
                // A setting built by hand with empty texts; Refresh with a boxed bool sets its
                // current value.
                var setting = new BoolSetting(TestSupport.Log, storage, DataCallType.SecurityCheck, type, "", "", false);
                setting.Refresh((object)value);
                return setting;
            }

            var myFritz = Setting(SettingType.AccessViaMyFritz, true);
            myFritz.Children.Add(Setting(SettingType.AccessViaHttps, true));
            var ftps = Setting(SettingType.AccessViaFtps, true);
            ftps.IsAvailable = false;
            harness.Data.Settings.AddRange(new[] { Setting(SettingType.FirewallStealthMode, true), myFritz, ftps });
            // DataRefreshed for Settings makes both pages rebuild from harness.Data.Settings.
            harness.Hub.Publish(new DataRefreshed(DataType.Settings, DataCallType.SecurityCheck));

            // Stealth, MyFritz and its Https child are available (3), Ftps is not; ignoring the
            // Https child below lowers the not-optimized count from 2 to 1.
            Assert.Equal(3, dashboard.SettingsCount);
            Assert.Equal(2, dashboard.NotOptimizedSettingsCount);
            Assert.Equal(3, settingsPage.SettingViewModels.Count);
            Assert.All(settingsPage.SettingViewModels, x => Assert.False(x.IsLoading));

            // Ignoring on the settings page is counted on the dashboard.
            settingsPage.SettingViewModels[1].ChildSettingViewModels[0].IsIgnored = true;
            Assert.Equal(1, dashboard.NotOptimizedSettingsCount);
        }

        [Fact]
        public void IgnoringADeviceIsStoredForTheRouter()
        {
            using var harness = new RouterHarness("7.57");
            using var scope = ViewModels(harness);
            var whitelist = scope.Resolve<DeviceWhitelistSettingsViewModel>();
            var storage = harness.Container.Resolve<StorageService>();
            var ignored = harness.Hub.Record<IgnoreDevice>();
            // A Connect to a fresh UDN, so the ignored device is written to a new file.
            harness.Hub.Publish(new Connect("uuid:" + Guid.NewGuid(), new List<IPAddress>()));
            harness.Data.NetworkDevices.Add(new NetworkDevice { Name = "laptop", Mac = "0A:1B:2C:3D:4E:5F", IsConnected = true });
            harness.Hub.Publish(new DataRefreshed(DataType.Network));

            // Setting IsIgnored publishes IgnoreDevice at once, and storage already holds the
            // device when read.
            whitelist.NetworkDeviceViewModels.Single().IsIgnored = true;
            Assert.True(ignored.Single().Ignore);
            Assert.True(storage.GetIgnoredDevice("0A:1B:2C:3D:4E:5F", skipCache: true));

            // The next refresh shows the stored state; switching it off again removes it.
            harness.Hub.Publish(new DataRefreshed(DataType.Network));
            var row = whitelist.NetworkDeviceViewModels.Single();
            Assert.True(row.IsIgnored);
            // The refresh rebuilt the rows, so this is a new row whose IsIgnored came from
            // storage.
            row.IsIgnored = false;
            Assert.False(storage.GetIgnoredDevice("0A:1B:2C:3D:4E:5F", skipCache: true));
        }

        [Fact]
        public void NotificationHistoryIsReadAndDeleted()
        {
            using var harness = new RouterHarness("7.57");
            using var scope = ViewModels(harness);
            var overview = scope.Resolve<NotificationOverviewViewModel>();
            var storage = harness.Container.Resolve<StorageService>();
            var read = harness.Hub.Record<NotificationRead>();
            var deleted = harness.Hub.Record<NotificationsDeleted>();
            // The same Connect is published again below to reload the history.
            var connect = new Connect("uuid:" + Guid.NewGuid(), new List<IPAddress>());
            harness.Hub.Publish(connect);

            // As NotificationService shows them: stored types first go to storage.
            void Show(NotificationType type, DateTime time)
            {
                var model = new NotificationModel(type) { DateTime = time, Guid = Guid.NewGuid() };
                if (model.IsPersistentNotificationType)
                {
                    storage.AddNotificationModel(model);
                }

                harness.Hub.Publish(new NotificationShown(model));
            }

            Show(NotificationType.FailedLogin, DateTime.UtcNow.AddHours(-1));
            Show(NotificationType.NewDeviceDetected, DateTime.UtcNow);
            Show(NotificationType.RouterGuardStarted, DateTime.UtcNow);
            // Three are shown but the overview holds two, so the RouterGuardStarted notification
            // is not kept there.
            Assert.Equal(2, overview.NotificationViewModelsSource.Count);

            // Reconnecting loads the history from the router's file, newest first.
            harness.Hub.Publish(connect);
            Assert.Equal(new[] { NotificationType.NewDeviceDetected, NotificationType.FailedLogin }, overview.NotificationViewModelsSource.Select(x => x.NotificationType));
            Assert.Contains(overview.NotificationViewModelsSource, x => !x.IsRead);

            overview.MarkAllReadCommand.Execute(null);
            // One NotificationRead per unread item, and the stored models reflect the flag.
            Assert.Equal(2, read.Count);
            Assert.All(storage.GetNotificationModels(skipCache: true), x => Assert.True(x.IsRead));
            Assert.DoesNotContain(overview.NotificationViewModelsSource, x => !x.IsRead);

            overview.DeleteAllCommand.Execute(null);
            // Deleting all publishes a single NotificationsDeleted and empties both the list and
            // storage.
            Assert.Single(deleted);
            Assert.Empty(overview.NotificationViewModelsSource);
            Assert.Empty(storage.GetNotificationModels(skipCache: true));
        }

        [Fact]
        public void SwitchingWifiOffAsksFirstAndSwitchingOnDoesNot()
        {
            using var harness = new RouterHarness("7.57");
            using var scope = ViewModels(harness);
            var wifiPage = scope.Resolve<WifiOverviewViewModel>();
            var dialogs = harness.Hub.Record<CreateDialogMessage>();
            var closed = harness.Hub.Record<CloseDialogMessage>();
            harness.LogInAndPoll();
            var routerWifi = harness.Router.Data.Wifi.Single(x => x.Band == "2.4");

            // Switching off an active network only asks, with a WifiDisconnect dialog for that
            // band; nothing is switched yet.
            wifiPage.ToggleWifiCommand.Execute(wifiPage.WifiModels.Single(x => x.DeviceConnectionType == DeviceConnectionType.Wifi24 && x.IsActive));
            var request = dialogs.Single(x => x.DialogType == DialogType.WifiDisconnect);
            Assert.Equal(DeviceConnectionType.Wifi24, request.DeviceConnectionType);

            // The dialog as ShowDialogService builds it: No keeps the Wi-Fi, Yes switches it off.
            new WifiDisconnectDialogViewModel(TestSupport.Log, harness.Hub, request.DeviceConnectionType.Value).NoCommand.Execute(null);
            Assert.True(routerWifi.Enabled);
            new WifiDisconnectDialogViewModel(TestSupport.Log, harness.Hub, request.DeviceConnectionType.Value).YesCommand.Execute(null);
            RouterHarness.WaitUntil(() => !routerWifi.Enabled);
            // No and Yes each close the WifiDisconnect dialog, so there are two closes.
            Assert.Equal(2, closed.Count(x => x.DialogTypes.Contains(DialogType.WifiDisconnect)));

            // A new model for the 2.4 band is switched on without asking, so the earlier request
            // stays the only WifiDisconnect dialog.
            wifiPage.ToggleWifiCommand.Execute(new WifiModel(DataCallType.WLANConfigurationClient, DeviceConnectionType.Wifi24));
            RouterHarness.WaitUntil(() => routerWifi.Enabled);
            Assert.Single(dialogs, x => x.DialogType == DialogType.WifiDisconnect);
        }
    }
}
