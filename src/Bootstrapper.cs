/*
 * Creates the app's message hub and Autofac container. Objects made elsewhere (log, hub, language,
 * app information, settings, notification manager and the UI dispatcher) are registered as
 * externally owned. Services are singletons, and most are also exposed as IStartable so Autofac
 * starts them when the container is built. View models are singletons except two, which are
 * created per resolve. With isUnitTest true, nothing is registered and an empty container is
 * returned.
 */
using AbCommons.Models;
using AbLanguage;
using AbLog.Commons.Interfaces;
using AbNotification;
using Autofac;
using Easy.MessageHub;
using RouterGuard.Model;
using RouterGuard.Services;
using RouterGuard.Interfaces;
using RouterGuard.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Threading;

namespace RouterGuard
{
    /// <summary>
    /// Holds no state; App calls SetupMessageHub before BuildDiContainer because the hub is one of
    /// the registered instances.
    /// </summary>
    public class Bootstrapper
    {
        public IMessageHub SetupMessageHub(IAbLog log, AppInformation appInformation)
        {
            log?.Debug("Setting up MessageHub...");
            var messageHub = new MessageHub();
            // In debug mode a global handler logs every published message with its type, whether
            // or not anything subscribes to it.
            if (appInformation.DebugMode)
            {
                messageHub.RegisterGlobalHandler((type, eventObject) => log?.Debug($"Type: {type} - Event: {eventObject}"));
            }

            log?.Debug("MessageHub set up.");

            return messageHub;
        }

        public IContainer BuildDiContainer(IAbLog log,
            IMessageHub messageHub,
            Language language,
            AppInformation appInformation,
            AppSettings appSettings,
            NotificationManager notificationManager,
            bool isUnitTest = false)
        {
            log?.Debug("Start building DIContainer...");
            var builder = new ContainerBuilder();

            if (!isUnitTest)
            {
                // ExternallyOwned keeps the container from disposing these objects when App
                // disposes it in OnExit.
                builder.RegisterInstance(log).As<IAbLog>().ExternallyOwned();
                builder.RegisterInstance(messageHub).ExternallyOwned();
                builder.RegisterInstance(language).ExternallyOwned();
                builder.RegisterInstance(appInformation).ExternallyOwned();
                builder.RegisterInstance(appSettings).ExternallyOwned();
                builder.RegisterInstance(notificationManager).ExternallyOwned();
                // Needs a running WPF Application, since the dispatcher is read from
                // Application.Current.
                builder.RegisterInstance(Application.Current.Dispatcher).ExternallyOwned();

                // Services
                builder.RegisterType<TelemetryService>().SingleInstance().AsSelf().AutoActivate();
                // With SingleInstance, the IStartable and concrete-type registrations resolve to
                // one object, and Autofac calls Start on it when the container is built, so these
                // services run without being requested; the telemetry service above is created at
                // build through AutoActivate instead.
                builder.RegisterType<DeviceSearchService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<StorageService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<ActiveFritzBoxService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<PowerModeService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<CallResponseStorageService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<DataService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<NotificationService>().SingleInstance().As<IStartable>().AsSelf();
                // Registered only under its interface, so it can't be resolved by its own type.
                builder.RegisterType<PasswordVaultService>().SingleInstance().As<ICredentialStorageService>();
                builder.RegisterType<AvmWebsiteAccessService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<ShowDialogService>().SingleInstance().As<IStartable>().AsSelf();
                builder.RegisterType<ScamNumberService>().SingleInstance().As<IStartable>().AsSelf();

                // ViewModels
                builder.RegisterType<MainWindowViewModel>().SingleInstance().As<MainWindowViewModel>();

                // Each resolve returns the same instance, so a view model's state lasts for the
                // life of the container.
                builder.RegisterType<SearchAnimationViewModel>().SingleInstance().As<SearchAnimationViewModel>();
                builder.RegisterType<FritzBoxSelectionViewModel>().SingleInstance().As<FritzBoxSelectionViewModel>();
                builder.RegisterType<LoginViewModel>().SingleInstance().As<LoginViewModel>();
                builder.RegisterType<DashboardViewModel>().SingleInstance().As<DashboardViewModel>();
                builder.RegisterType<MainViewModel>().SingleInstance().As<MainViewModel>();
                builder.RegisterType<FritzBoxSettingsViewModel>().SingleInstance().As<FritzBoxSettingsViewModel>();
                builder.RegisterType<LogOverviewViewModel>().SingleInstance().As<LogOverviewViewModel>();
                builder.RegisterType<CallOverviewViewModel>().SingleInstance().As<CallOverviewViewModel>();
                builder.RegisterType<CallBarringOverViewModel>().SingleInstance().As<CallBarringOverViewModel>();
                builder.RegisterType<SettingsViewModel>().SingleInstance().As<SettingsViewModel>();
                builder.RegisterType<FaqViewViewModel>().SingleInstance().As<FaqViewViewModel>();
                builder.RegisterType<NotificationOverviewViewModel>().SingleInstance().As<NotificationOverviewViewModel>();
                builder.RegisterType<WifiOverviewViewModel>().SingleInstance().As<WifiOverviewViewModel>();
                builder.RegisterType<NotificationSettingsViewModel>().SingleInstance().As<NotificationSettingsViewModel>();
                builder.RegisterType<DeviceWhitelistSettingsViewModel>().SingleInstance().As<DeviceWhitelistSettingsViewModel>();

                // These two get a new instance on every resolve.
                builder.RegisterType<CallViewModel>().InstancePerDependency();
                builder.RegisterType<CallBarringViewModel>().InstancePerDependency();
            }

            // IStartable and AutoActivate components are constructed and started during this call,
            // so their start-up errors come up here.
            var container = builder.Build();
            log?.Debug("DIContainer built.");

            return container;
        }
    }
}
