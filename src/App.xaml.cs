/*
 * Drives the WPF app's startup, shutdown and trial handling. Startup loads JSON settings, builds
 * the message hub and Autofac container, loads config, subscribes to trial messages and starts a
 * trial timer. The main window then hides when minimized, and either reconnects to a stored
 * connection or starts a device search. GetTrialScreenParameter is the single source of the
 * remaining trial count, and command-line test switches override that count and the timer speed.
 * Trial prompts are limited by the last-shown UTC date kept in settings. On exit, services are
 * closed before the container is disposed.
 */
using AbDefault;
using AbDefault.Model;
using AbDefault.Model.TrialScreen;
using AbDefault.View.Controls.TrialScreen;
using AbCommons.Factories;
using AbCommons.Interfaces;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using Autofac;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using RouterGuard.View.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using AbCommons.Helper;
using Easy.MessageHub;
using AbDefault.Helper;
using RouterGuard.Helper;
using RouterGuard.Properties;

namespace RouterGuard
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Command-line switches, each compared exactly and case-sensitively against every argument
        /// in EvaluateCommandLineParameters; each one forces a trial count or trial behavior for
        /// testing.
        /// </summary>
        public static readonly string TestTrial14Parameter = "-testTrial14";
        public static readonly string TestTrial10Parameter = "-testTrial10";
        public static readonly string TestTrial7Parameter = "-testTrial7";
        public static readonly string TestTrialRunsFewDaysParameter = "-testTrialRunsFewDays";
        private readonly Bootstrapper _bootstrapper = new Bootstrapper();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread; it is created only when the build
        /// expires and trial items remain.
        /// </summary>
        private Timer _trialScreenTimer;
        /// <summary>
        /// Holds the stored last-shown date captured in few-days test mode; CleanUp writes this
        /// field back to settings.
        /// </summary>
        private DateTime _lastTrialScreenShownDate;
        /// <summary>
        /// Set by the first timer tick; after that, GetTrialScreenParameter backdates the
        /// last-shown date in few-days test mode.
        /// </summary>
        private bool _testTrialRunsFewDaysSwitch;

        public new static AppSettings Settings => AbstractApplication.Settings as AppSettings;
        public static IContainer DiContainer { get; set; }
        public new static IMessageHub MessageHub { get; internal set; }
        public static bool TestTrial14Mode { get; protected set; }
        public static bool TestTrial10Mode { get; protected set; }
        public static bool TestTrial7Mode { get; protected set; }
        public static bool TestTrialRunsFewDaysMode { get; set; }
        public static bool IsLanvenex { get; private set; }
        public static bool IsCobi { get; private set; }

        protected override void AbstractApplication_Startup(object sender, StartupEventArgs e)
        {
            base.AbstractApplication_Startup(sender, e);
        }

        protected override AppInformation CreateAppInformation()
        {
            var appInformation = AppInformationFactory.Create(RouterGuard.Properties.Settings.Default.Properties, null);

            return EvaluateCompilerFeatureFlags(appInformation);
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow();
        }

        protected override void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is hidden before connecting; ConnectToStoredDevice shows it again when no
            // stored connection exists.
            if (MinimizedMode)
            {
                Log?.Info("Started minimized");
                Current.MainWindow.WindowState = WindowState.Minimized;
                Current.MainWindow.Visibility = Visibility.Hidden;
                Current.MainWindow.ShowInTaskbar = false;
            }

            ConnectToStoredDevice(MinimizedMode);

            base.MainWindow_Loaded(sender, e);
        }

        protected override void MainWindow_Rendered(object sender, EventArgs e)
        {
            // Base rendering is skipped while the app starts hidden.
            if (!AbstractApplication.MinimizedMode)
            {
                base.MainWindow_Rendered(sender, e);
            }
        }

        protected override void ShowTrialScreen()
        {
            var trialScreenParameter = GetTrialScreenParameter();

            // Only show trail screen if this is the first start or a start with 14 or at most 7 remaining items
            if ((trialScreenParameter.ItemsLeft == trialScreenParameter.MaxItems) || (trialScreenParameter.ItemsLeft == 14)
                || (trialScreenParameter.ItemsLeft <= 7))
            {
                // The date is recorded before showing, so TrialWasShownToday and the timer skip a
                // second prompt on the same UTC day. Example with MaxItems 30: 30, 14 and 0 to 7
                // reach this line, while 10 does not.
                Settings.LastTrialScreenShownDate = DateTime.UtcNow;
                base.ShowTrialScreen();
            }
        }

        private void ShowFunctionLimitationTrialScreen()
        {
            // Builds a fresh parameter so test overrides apply; the window is owned by the main
            // window and shown modally, so this call blocks until it closes.
            Window trialScreenWindow = new TrialFunctionLimitationScreenWindow(GetTrialScreenParameter(), null);
            trialScreenWindow.Owner = Current.MainWindow;
            trialScreenWindow.ShowDialog();
        }

        public static bool TrialWasShownToday()
        {
            // Test modes always report false, so the fast timer can prompt again and again.
            if (IsTestCase())
            {
                return false;
            }

            // Compares UTC calendar dates only, so a prompt at 23:59 UTC and a check at 00:01 UTC
            // count as different days.
            return Settings.LastTrialScreenShownDate.Date == DateTime.UtcNow.Date;
        }

        private static bool IsTestCase()
        {
            return TestTrial7Mode || TestTrial10Mode || TestTrial14Mode || TestTrial15Mode || TestTrialRunsFewDaysMode;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // The three services are closed in this order. Any exception is logged, and the
                // container is still disposed and base exit still runs afterwards.
                if (DiContainer != null)
                {
                    DiContainer.Resolve<NotificationService>()?.Close();
                    DiContainer.Resolve<DataService>()?.Close();
                    DiContainer.Resolve<StorageService>()?.Close();
                }
            }
            catch (Exception ex) 
            {
                Log?.Error("Error while closing app (Probably because ROG was already opened).", ex);
            }
            DiContainer?.Dispose();
            base.OnExit(e);
        }

        protected override ISettings InitializeSettings(AppInformation appInformation)
        {
            var appSettingsPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
            // Defaults are returned when the file is missing, when Load returns null, or when
            // loading throws; in the last case the invalid file is backed up first.
            var tmpAppSettings = new AppSettings(appSettingsPath);
            try
            {
                if (File.Exists(appSettingsPath))
                {
                    tmpAppSettings = AppSettings.Load(appSettingsPath) ?? tmpAppSettings;
                }
            }
            catch (Exception ex)
            {
                Log?.Error("Loading settings failed!", ex);
                SettingsFileBackupHelper.BackupInvalidSettingsFile(Log, appSettingsPath);
            }

            return tmpAppSettings;
        }

        protected override void AppInitialization()
        {
            // Must run first, because it assigns MessageHub, which LoadConfig and the
            // subscriptions below use.
            InitializationDIContainer(Log, AppInformation);
            ProgramAssetsHelper.LoadConfig(Log, MessageHub, AppInformation, Settings);

            var trialParameter = GetTrialScreenParameter();
            // The app stays minimized only if the build does not expire or trial items remain.
            // Example: Expires true with ItemsLeft 0 gives false, so an exhausted trial keeps the
            // window visible.
            MinimizedMode = MinimizedMode && (!AppInformation.Features.Expires || trialParameter.ItemsLeft > 0);

            // Other components request trial screens through these messages instead of calling App
            // directly.
            MessageHub.Subscribe<ShowTrialScreen>(x => ShowTrialScreen());
            MessageHub.Subscribe<ShowFunctionLimitationTrialScreen>(x => ShowFunctionLimitationTrialScreen());

            StartTrialScreenTimer();
        }

        protected override bool EvaluateCommandLineParameters()
        {
            var result = base.EvaluateCommandLineParameters();

            // Each switch is checked on its own, so several can be set at once;
            // GetTrialScreenParameter decides which count wins.
            TestTrial14Mode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrial14Parameter);
            TestTrial10Mode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrial10Parameter);
            TestTrial7Mode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrial7Parameter);
            TestTrialRunsFewDaysMode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrialRunsFewDaysParameter);
            if (TestTrialRunsFewDaysMode) { 
                MinimizedMode = true; // Needed to test trail in daily mode
                // Keeps the real stored date so CleanUp can put it back after test ticks have
                // backdated it.
                _lastTrialScreenShownDate = Settings.LastTrialScreenShownDate;
            }

            return result;
        }

        protected override void CleanUp()
        {
            // Writes the snapshot field back to settings; in few-days test mode this undoes the
            // backdating done by GetTrialScreenParameter.
            Settings.LastTrialScreenShownDate = _lastTrialScreenShownDate;
            base.CleanUp();
        }

        protected override TrialScreenParameter GetTrialScreenParameter()
        {
            // Overrides are applied in order and the last match wins. With both -testTrial14 and
            // -testTrial7, ItemsLeft ends at 7, and any of the three overrides the few-days value
            // of 1.
            var result = base.GetTrialScreenParameter();
            
            if (TestTrialRunsFewDaysMode)
            {
                result.ItemsLeft = 1;
            }

            if (TestTrial14Mode)
            {
                result.ItemsLeft = 14;
            }

            if (TestTrial10Mode)
            {
                result.ItemsLeft = 10;
            }

            if (TestTrial7Mode)
            {
                result.ItemsLeft = 7;
            }

            if (_testTrialRunsFewDaysSwitch && (TestTrialRunsFewDaysMode))
            {
                // Backdates the last-shown date by three days so the next TrialWasShownToday check
                // is false; once the switch is set, every call writes to settings.
                Settings.LastTrialScreenShownDate =  DateTime.UtcNow - new TimeSpan(3,0,0,0);
                if (TestTrialOverMode)
                {
                    result.ItemsLeft = 0;
                }
            }

            if (TestTrial14Mode || TestTrial10Mode || TestTrial7Mode)
            {
                // Turns on expiry, which EvaluateCompilerFeatureFlags sets to false, so the forced
                // counts take effect in the timer and minimized checks.
                AppInformation.Features.Expires = true;
            }

            return result;
        }

        private void StartTrialScreenTimer()
        {
            var trialScreenParameter = GetTrialScreenParameter();
            // No timer is created for builds that do not expire or for trials that are already
            // exhausted.
            if (AppInformation.Features.Expires && (trialScreenParameter.ItemsLeft > 0))
            {
                _trialScreenTimer = new Timer();
                _trialScreenTimer.Tick += TrialScreenTimerTick;
                _trialScreenTimer.Interval = 3600 * 1000; // check every hour
                if (IsTestCase())
                {
                    _trialScreenTimer.Interval = 10000; // test every 10 sec
                }

                _trialScreenTimer.Start();
            }

            // An exhausted trial forces the application to be shown at once.
            if (trialScreenParameter.ItemsLeft <= 0)
            {
                MessageHub.Publish(new RouterGuard.Model.Messages.ShowApplication());
            }
        }

        private void TrialScreenTimerTick(object sender, EventArgs e)
        {
            // Read before the switch is set, so in few-days mode the backdating starts with the
            // next call, not with this one.
            var trialScreenParameter = GetTrialScreenParameter();
            _testTrialRunsFewDaysSwitch = true;

            if (!TrialWasShownToday() && (trialScreenParameter.ItemsLeft > 0))
            {
                // Only show trail notification with 14 or at most 7 remaining items
                if ((trialScreenParameter.ItemsLeft == 14) || (trialScreenParameter.ItemsLeft <= 7))
                {
                    Settings.LastTrialScreenShownDate = DateTime.UtcNow;
                    MessageHub.Publish(new ShowNotification(NotificationType.Trial, trialScreenParameter.ItemsLeft));
                }
            }

            if (trialScreenParameter.ItemsLeft <= 0)
            {
                // Once items run out, polling stops and the app is shown; the timer is non-null
                // here because ticks only come from it.
                _trialScreenTimer.Stop();
                MessageHub.Publish(new ShowApplication());
            }
        }

        private void ConnectToStoredDevice(bool minimized)
        {
            // Resolves the stored connection from the container; null means none was saved.
            var fritzBoxConnection = DiContainer.Resolve<ActiveFritzBoxService>().GetFritzBoxConnection();
            if (fritzBoxConnection != null)
            {
                Log?.Info("Trying to connect to stored connection");
                // The view is switched first, then own addresses are refreshed, then the
                // connection is requested.
                MessageHub.Publish<SwitchView>(new SwitchView("LoginView", ViewContainer.MainWindow));
                MessageHub.Publish<UpdateOwnIpAddresses>(new UpdateOwnIpAddresses());
                MessageHub.Publish(new ConnectToStoredConnection(fritzBoxConnection));
            }
            else
            {
                MessageHub.Publish<SwitchView>(new SwitchView("SearchAnimationView", ViewContainer.MainWindow));
                MessageHub.Publish(new DeviceSearchRequested());
                // Without a stored connection the user has to pick a device, so a hidden window is
                // shown again.
                if (minimized)
                {
                    Current.MainWindow.WindowState = WindowState.Normal;
                    Current.MainWindow.Visibility = Visibility.Visible;
                    Current.MainWindow.ShowInTaskbar = true;
                }
            }
        }

        public void InitializationDIContainer(IAbLog log, AppInformation appInformation, bool isUnitTest = false)
        {
            // The hub is created first because the container registers it as an instance.
            MessageHub = _bootstrapper.SetupMessageHub(log, appInformation);
            DiContainer = _bootstrapper.BuildDiContainer(log,
                MessageHub,
                Language,
                AppInformation,
                Settings,
                NotificationManager,
                isUnitTest);
        }

        private static AppInformation EvaluateCompilerFeatureFlags(AppInformation appInformation)
        {
            // Fixed feature values for this build; Expires starts false, and only the test
            // switches turn it on later.
            appInformation.Purpose = Purpose.Buy;

            appInformation.Features.LiteRegistration = true;
            appInformation.Features.Advertisements = IsLanvenex;
            appInformation.Features.TipScreen = false;
            appInformation.Features.Expires = false;

            return appInformation;
        }
    }
}
