/*
 * Exposes application settings as bindable properties that check their input, save through
 * SaveSettings and publish hub messages so other view models react. It keeps the Windows
 * task-scheduler autostart entry in line with the StartWithWindows setting and with disconnects.
 * It switches the settings sub-view from commands and SwitchView messages, and publishes
 * ActiveMainViewViewChanged on selection. System-information collection goes through a dialog
 * whose answer decides whether local .response files are attached before the base command runs.
 */
namespace RouterGuard.ViewModel.ViewModels
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using AbAutostartManager;
    using AbAutostartManager.Enum;
    using AbAutostartManager.Interface;

    using AbCommons.Commands;
    using AbCommons.Helper;
    using AbCommons.Models;

    using AbDefault.Model;
    using AbDefault.ViewModel.ViewModels.Settings;

    using AbLanguage;
    using AbLanguage.Model;

    using AbLog.Commons.Interfaces;

    using AbRegistration;

    using Easy.MessageHub;

    using RouterGuard.Model;
    using RouterGuard.Model.Enums;
    using RouterGuard.Model.Messages;
    using RouterGuard.Services;

    using IAbSettings = AbCommons.Interfaces.ISettings;

    public class SettingsViewModel : SettingsViewModelBase
    {
        /// <summary>
        /// Name of the settings sub-view shown first; replaced by SelectView or SwitchView.
        /// </summary>
        private string _selectedView = "ProgramSettingsView";

        private readonly IMessageHub _messageHub;
        private readonly ActiveFritzBoxService _activeFritzBoxService;
        private readonly StorageService _storageService;
        private readonly AppSettings _appSettings;

        public List<ColorScheme> ColorSchemes { get; private set; }

        public bool IsConnected => _activeFritzBoxService.IsConnected;

        public string SelectedView
        {
            get => _selectedView;
            set => SetProperty(ref _selectedView, value);
        }

        /// <summary>
        /// A value below Constants.MinimumPollingInterval is dropped, but PropertyChanged is still
        /// raised so the bound control reads back the stored value. A valid value is saved and
        /// announced with PollingIntervalChanged.
        /// </summary>
        public double PollingInterval
        {
            get => _appSettings.PollingInterval;
            set
            {
                if (_appSettings.PollingInterval != value)
                {
                    if (value >= Constants.MinimumPollingInterval && value <= double.MaxValue)
                    {
                        _appSettings.PollingInterval = value;
                        Logger?.Info($"Polling interval changed to {value}");
                        SaveSettings();
                        _messageHub.Publish(new PollingIntervalChanged(value));
                    }
                    InvokePropertyChanged(nameof(PollingInterval));
                }
            }
        }

        /// <summary>
        /// Follows the same validate, save and re-raise pattern as PollingInterval, with
        /// Constants.MinimumTryToConnectDuration as the lower bound, but publishes no message.
        /// </summary>
        public int TryToConnectDurationMin
        {
            get => _appSettings.TryToConnectDurationMin;
            set
            {
                if (_appSettings.TryToConnectDurationMin != value)
                {
                    if (value >= Constants.MinimumTryToConnectDuration && value <= int.MaxValue)
                    {
                        _appSettings.TryToConnectDurationMin = value;
                        Logger?.Info($"Try to connect duration changed to {value}");
                        SaveSettings();
                    }
                    InvokePropertyChanged(nameof(TryToConnectDurationMin));
                }
            }
        }

        /// <summary>
        /// Has no equality check, so each assignment re-syncs the autostart entry and saves.
        /// </summary>
        public bool StartWithWindows
        {
            get => _appSettings.StartWithWindows;
            set
            {
                _appSettings.StartWithWindows = value;
                UpdateAutostartEntryInternal(value);
                SaveSettings();
                InvokePropertyChanged(nameof(StartWithWindows));
            }
        }

        public bool ShowAdvertisements
        {
            get => _appSettings.ShowAdvertisements;
            set
            {
                _appSettings.ShowAdvertisements = value;
                SaveSettings();
                _messageHub.Publish(new AppSettingsChanged());
                InvokePropertyChanged(nameof(ShowAdvertisements));
            }
        }

        /// <summary>
        /// Stored through StorageService rather than AppSettings and read again on every get, so
        /// re-raising it picks up changes made elsewhere.
        /// </summary>
        public bool ShowExtendedWifiLoggingDisabledWarning
        {
            get => _storageService.ReadShowExtendedWifiLoggingDisabledWarning();
            set
            {
                _storageService.WriteShowExtendedWifiLoggingDisabledWarning(value);
                InvokePropertyChanged(nameof(ShowExtendedWifiLoggingDisabledWarning));
            }
        }

        /// <summary>
        /// Publishes telemetry carrying the scheme's integer enum value, then AppSettingsChanged so
        /// listeners can apply it.
        /// </summary>
        public ColorScheme SelectedColorScheme
        {
            get => _appSettings.ColorScheme;
            set
            {
                if (_appSettings.ColorScheme != value)
                {
                    _appSettings.ColorScheme = value;
                    SaveSettings();
                    _messageHub.Publish(new LogTelemetry("application", "colorschemechanged", null, (int)value));
                    _messageHub.Publish(new AppSettingsChanged());
                    InvokePropertyChanged(nameof(SelectedColorScheme));
                }
            }
        }

        /// <summary>
        /// The checkbox shows only while German is selected. The LanguageChanged handler in the
        /// constructor re-raises this property.
        /// </summary>
        public Visibility AdvertisementsCheckBoxVisibility
        {
            get
            {
                if (!_language.IsGermanSelected)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public ICommand BackCommand { get; private set; }

        public ICommand DisconnectCommand { get; private set; }

        public ICommand SelectViewCommand { get; private set; }

        public ICommand CollectSystemInformationCommand { get; private set; }

        public SettingsViewModel(
            IAbLog log,
            IMessageHub messageHub,
            ActiveFritzBoxService activeFritzBoxService,
            StorageService storageService,
            AppInformation appInformation,
            AppSettings appSettings,
            Language language) : base(appInformation, appSettings, log, language, AbRegistrationFacade.GetUserEmail(), null)
        {
            _messageHub = messageHub;
            _activeFritzBoxService = activeFritzBoxService;
            _storageService = storageService;
            _appSettings = appSettings;

            // Raises a stored polling interval below the minimum to the minimum and saves it,
            // before any binding reads the value.
            if (_appSettings.PollingInterval < Constants.MinimumPollingInterval)
            {
                _appSettings.PollingInterval = Constants.MinimumPollingInterval;
                SaveSettings();
            }

            ColorSchemes = System.Enum.GetValues(typeof(ColorScheme)).Cast<ColorScheme>().ToList();

            InitCommands();
            SubscribeToMessages();

            _language.LanguageChanged += (newLanguage) =>
            {
                InvokePropertyChanged(nameof(AdvertisementsCheckBoxVisibility));
            };
        }

        private void InitCommands()
        {
            BackCommand = new RelayCommand(Back);
            DisconnectCommand = new RelayCommand(Disconnect, CanDisconnect);
            SelectViewCommand = new RelayCommand(SelectView);
            // Availability comes from the base class command that CollectSystemInformation
            // eventually triggers through the dialog.
            CollectSystemInformationCommand = new RelayCommand((p) => CollectSystemInformation(), CanCollectSystemInformation);
        }

        private void SubscribeToMessages()
        {
            _messageHub.Subscribe<SwitchView>(SwitchView);
            _messageHub.Subscribe<UpdateAutostartEntry>(UpdateAutostartEntry);
            _messageHub.Subscribe<SystemInformationDialogClosed>(SaveSystemInformation);
            _messageHub.Subscribe<Connect>((Connect obj) => UpdateDeviceBasedControls());
            _messageHub.Subscribe<Disconnect>((Disconnect obj) => UpdateDeviceBasedControls());
        }

        /// <summary>
        /// Both Connect and Disconnect re-raise these, because IsConnected and the warning flag are
        /// read live rather than cached.
        /// </summary>
        private void UpdateDeviceBasedControls()
        {
            InvokePropertyChanged(nameof(IsConnected));
            InvokePropertyChanged(nameof(ShowExtendedWifiLoggingDisabledWarning));
        }

        private void Back(object obj)
        {
            _messageHub.Publish(new SwitchView("FritzBoxSelectionView", ViewContainer.MainWindow));
        }

        private bool CanDisconnect(object obj)
        {
            return _activeFritzBoxService.IsConnected;
        }

        /// <summary>
        /// Removes autostart first, then clears the login form, stops data refreshes and broadcasts
        /// Disconnect with the device UDN. LogOverviewViewModel clears its list on that message.
        /// Finally it shows the search animation and requests a new device search.
        /// </summary>
        private void Disconnect(object obj)
        {
            UpdateAutostartEntryInternal(false);
            _messageHub.Publish(new ClearLoginFormRequested());
            _messageHub.Publish(new StopRefreshingFritzBoxData());
            _messageHub.Publish(new Disconnect(_activeFritzBoxService.UDN));
            _messageHub.Publish(new SwitchView("SearchAnimationView", ViewContainer.MainWindow));
            _messageHub.Publish<DeviceSearchRequested>(new());
        }

        /// <summary>
        /// A null parameter is ignored. Otherwise the parameter must be a view-name string, and the
        /// published ActiveMainViewViewChanged is how LogOverviewViewModel learns when its view is
        /// shown.
        /// </summary>
        private void SelectView(object obj)
        {
            if (obj != null)
            {
                SelectedView = (string)obj;
                _messageHub?.Publish(new ActiveMainViewViewChanged(SelectedView));
            }
        }

        /// <summary>
        /// Reacts only to SwitchView messages aimed at the settings container; other containers are
        /// left to other handlers.
        /// </summary>
        private void SwitchView(SwitchView obj)
        {
            if (obj.ViewContainer == ViewContainer.SettingsView)
            {
                Logger?.Info($"Switching Settings view to '{obj.View}'...");
                SelectedView = obj.View;
            }
        }

        private void UpdateAutostartEntry(UpdateAutostartEntry obj)
        {
            UpdateAutostartEntryInternal(StartWithWindows);
        }

        /// <summary>
        /// Builds a task-scheduler entry that starts the launcher with "-minimized" at user logon.
        /// It creates the entry only when it is missing and deletes it only when it is present.
        /// Errors are logged and not rethrown, so a settings change still completes.
        /// </summary>
        private void UpdateAutostartEntryInternal(bool enable)
        {
            try
            {
                var path = ApplicationPathHelper.GetAbLauncherPath(AppInformation, true, null);

                var autostartEntry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(AppInformation, "RouterGuard", path, arguments: "-minimized", startTrigger: StartTrigger.LoggedInUser);

                if (enable && !autostartEntry.IsAutostartEnabled)
                {
                    Logger?.Info("Creating autostart entry");
                    autostartEntry.CreateEntry();
                }

                if (!enable && autostartEntry.IsAutostartEnabled)
                {
                    Logger?.Info("Removing autostart entry");
                    autostartEntry.DeleteEntry();
                }
            }
            catch (System.Exception e)
            {
                Logger?.Error($"Error while updating autostart entry ({enable})", e);
            }
        }

        private bool CanCollectSystemInformation(object obj)
        {
            return base.CollectSystemInformationCommand.CanExecute(null);
        }

        private void CollectSystemInformation()
        {
            _messageHub.Publish(new CreateDialogMessage(DialogType.SystemInformation, null));
        }

        private void SaveSystemInformation(SystemInformationDialogClosed obj)
        {
            // Drops .response paths from any earlier run so repeated collections don't list them
            // twice.
            AdditionalLogFiles.RemoveAll(p => p.Contains(".response"));

            if (obj.Result == MessageBoxResult.Yes)
            {
                // Attaches the current .response files only when the dialog was answered Yes; the
                // base collection runs either way.
                AdditionalLogFiles.AddRange(GetAdditionalFiles());
            }

            base.CollectSystemInformationCommand.Execute(null);
        }

        private List<string> GetAdditionalFiles()
        {
            // Directory.GetFiles with a pattern searches only the top level of the local app-data
            // folder, not subfolders.
            return Directory.GetFiles(ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation), "*.response").ToList();
        }
    }
}
