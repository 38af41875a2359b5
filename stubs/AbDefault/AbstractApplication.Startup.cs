// Stand-in for the AbDefault application framework: the start-up order, the trial record and the trial screens.
#if !NO_WPF
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using AbCommons;
using AbCommons.Helper;
using AbCommons.Interfaces;
using AbCommons.Models;
using AbDefault.Model.TrialScreen;
using AbDefault.View.Controls.TrialScreen;
using AbLanguage;
using AbLog.Commons.Enumerations;
using AbNotification;

namespace AbDefault
{
    public partial class AbstractApplication
    {
        private const int TrialDays = 30;

        public AbstractApplication()
        {
            Startup += (sender, e) => AbstractApplication_Startup(sender, e);
        }

        public bool TestTrialOverMode { get; protected set; }

        /// <summary>
        /// App information, log, settings, command line, language and notifications, then the
        /// program's own initialisation, then the main window.
        /// </summary>
        protected virtual void AbstractApplication_Startup(object sender, StartupEventArgs e)
        {
            AppInformation = CreateAppInformation();
            Log = new AbLog.Log(AppInformation, AbCoreInfo.VersionFormatted, AppInformation.DebugMode ? AbLogLevel.All : AbLogLevel.Info,
                Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation), AppInformation.AppName + ".log"),
                10, 1, 1, AppInformation.AppName, false, false);
            Log.Info($"Starting {AppInformation.AppName} {AppInformation.VersionString}");
            Settings = InitializeSettings(AppInformation);
            if (!EvaluateCommandLineParameters())
            {
                Shutdown();
                return;
            }

            Language = new Language(Path.Combine(AppContext.BaseDirectory, "Resources", "Translations", "en.json"));
            Resources.MergedDictionaries.Add(Language.CreateResourceDictionary());
            NotificationManager = new NotificationManager();
            AppInitialization();

            MainWindow = CreateMainWindow();
            MainWindow.Loaded += MainWindow_Loaded;
            MainWindow.ContentRendered += MainWindow_Rendered;
            MainWindow.Show();
        }

        protected virtual AppInformation CreateAppInformation() => new AppInformation { AppName = GetType().Assembly.GetName().Name };

        protected virtual ISettings InitializeSettings(AppInformation appInformation) => new BaseSettings(ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation));

        protected virtual bool EvaluateCommandLineParameters()
        {
            var args = Environment.GetCommandLineArgs();
            MinimizedMode = args.Contains("-minimized");
            TestTrial15Mode = args.Contains("-testTrial15");
            TestTrialOverMode = args.Contains("-testTrialOver");

            return true;
        }

        protected virtual void AppInitialization()
        {
        }

        protected virtual Window CreateMainWindow() => new Window();

        protected virtual void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Once the window is on screen, the trial screen is offered.
        /// </summary>
        protected virtual void MainWindow_Rendered(object sender, EventArgs e)
        {
            ShowTrialScreen();
        }

        protected virtual void ShowTrialScreen()
        {
            var parameter = GetTrialScreenParameter();
            Dispatcher.Invoke(() => new TrialFunctionLimitationScreenWindow(
                $"{AppInformation.AppName} trial version: {parameter.ItemsLeft} of {parameter.MaxItems} days left.") { Owner = MainWindow }.ShowDialog());
        }

        /// <summary>
        /// A fresh object on each call. The days count from the first start recorded in the trial
        /// file; the latest date ever seen is kept, so setting the clock back gives no days back.
        /// </summary>
        protected virtual TrialScreenParameter GetTrialScreenParameter()
        {
            var path = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation), "trial.json");
            var record = new TrialRecord { FirstStart = DateTime.UtcNow, LastSeen = DateTime.UtcNow };
            if (File.Exists(path))
            {
                try
                {
                    record = JsonSerializer.Deserialize<TrialRecord>(File.ReadAllText(path));
                }
                catch (JsonException)
                {
                    record = null;
                }

                // Unreadable, empty, or a first start after the last-seen date or today: first start unknown, no days left.
                if (record == null || record.FirstStart.Date > record.LastSeen.Date || record.FirstStart.Date > DateTime.UtcNow.Date)
                {
                    record = new TrialRecord { FirstStart = DateTime.MinValue, LastSeen = DateTime.UtcNow };
                }
            }

            if (DateTime.UtcNow > record.LastSeen)
            {
                record.LastSeen = DateTime.UtcNow;
            }

            File.WriteAllText(path, JsonSerializer.Serialize(record));
            var itemsLeft = (int)Math.Clamp(TrialDays - (record.LastSeen.Date - record.FirstStart.Date).TotalDays, 0, TrialDays);

            return new TrialScreenParameter(TestTrial15Mode ? Math.Min(itemsLeft, 15) : itemsLeft, TrialDays);
        }

        protected virtual void CleanUp()
        {
            Settings?.Save();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            CleanUp();
            Log?.Info("Exit");
            base.OnExit(e);
        }

        private class TrialRecord
        {
            public DateTime FirstStart { get; set; }

            public DateTime LastSeen { get; set; }
        }
    }
}

namespace AbDefault.View.Controls.TrialScreen
{
    /// <summary>
    /// A small modal window with the trial state and an OK button.
    /// </summary>
    public class TrialFunctionLimitationScreenWindow : Window
    {
        public TrialFunctionLimitationScreenWindow(TrialScreenParameter parameter, object options)
            : this($"This function is limited in the trial version. {parameter.ItemsLeft} of {parameter.MaxItems} trial days left.")
        {
        }

        internal TrialFunctionLimitationScreenWindow(string text)
        {
            Title = AbstractApplication.AppInformation?.AppName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 80, Margin = new Thickness(0, 16, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (_, _) => Close();
            Content = new StackPanel { Margin = new Thickness(20), Children = { new TextBlock { Text = text, MaxWidth = 400, TextWrapping = TextWrapping.Wrap }, ok } };
        }
    }
}
#endif
