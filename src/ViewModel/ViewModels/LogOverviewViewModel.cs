/*
 * Drives the sorted, filterable log list and the preset filter chips beside it. A LogRefreshed
 * message marks the view stale, and the list is rebuilt only while the log view is active;
 * otherwise the rebuild waits for the next ActiveMainViewViewChanged that names it. A rebuild
 * wraps each DataService log entry in a view model on a background task, then on the dispatcher
 * replaces the source, re-counts the presets and clears IsReadingLogs. The filter combines three
 * tests: the active presets, own-IP logins and entries from ignored devices. The ignored-device
 * list is reloaded in the background whenever a device is ignored or network data changes.
 */
namespace RouterGuard.ViewModel.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Data;
    using System.Windows.Input;

    using AbCommons.Commands;
    using AbLanguage;
    using AbLog.Commons.Interfaces;
    using AbCommons.Interfaces;

    using Easy.MessageHub;

    using RouterGuard.Interfaces;
    using RouterGuard.Model;
    using RouterGuard.Model.Enums;
    using RouterGuard.Model.Messages;
    using RouterGuard.Services;

    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System;
    using System.Windows.Threading;

    public class LogOverviewViewModel : RouterGuardBaseViewModel
    {
        /// <summary>
        /// Wraps LogEntryViewModelsSource so the bound view sorts newest first and applies
        /// LogEntryViewModels_Filter; changes to the source reach the screen only after
        /// LogEntryViewModels.Refresh().
        /// </summary>
        private readonly CollectionViewSource _logEntryViewModelsCollectionSource = new();
        private readonly CollectionViewSource _presetFilterTypeViewModelsCollectionSource = new();
        private readonly ObservableCollection<LogPresetFilterTypeViewModel> _presetFilterTypeViewModels = new();

        private readonly DataService _dataService;
        private readonly StorageService _storageService;
        private readonly MainViewModel _mainViewModel;
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Set by every non-empty LogRefreshed and cleared by Refresh. Together with _viewIsActive
        /// it defers rebuilds until the log view is shown.
        /// </summary>
        private bool _viewNeedsRefreshing;
        private bool _viewIsActive;

        private string _selectedIp;
        private string _selectedTypes;

        /// <summary>
        /// Assigned only from the background task in UpdateIgnoredNetworkDevices, so it stays null
        /// until the first load finishes.
        /// </summary>
        private List<NetworkDevice> _ignoredNetworkDevices;

        private bool _showOwnIpLogins = true;
        private bool _showIgnoredDevicesEntries = true;

        private bool _isReadingLogs = true;

        public CompositeCollection ComboBoxFilterCollection { get; set; } = new();
        public ICollectionView LogEntryViewModels => _logEntryViewModelsCollectionSource.View;
        public ObservableCollection<LogEntryViewModel> LogEntryViewModelsSource { get; set; } = new();
        public ICollectionView PresetFilterTypes => _presetFilterTypeViewModelsCollectionSource.View;

        /// <summary>
        /// Counts inactive presets plus each unchecked toggle. The All preset starts inactive, so
        /// after construction or ResetFilter the count is 1. Turning ShowOwnIpLogins off raises it
        /// to 2.
        /// </summary>
        public int ActiveFilterCount => _presetFilterTypeViewModels.Count(x => !x.IsActive) + (ShowOwnIpLogins ? 0 : 1) + (ShowIgnoredDevicesEntries ? 0 : 1);

        public bool IsReadingLogs
        {
            get => _isReadingLogs;
            set => SetProperty(ref _isReadingLogs, value);
        }

        public string SelectedIp
        {
            get => _selectedIp;
            set => SetProperty(ref _selectedIp, value);
        }

        public string SelectedTypes
        {
            get => _selectedTypes;
            set => SetProperty(ref _selectedTypes, value);
        }

        public bool ShowOwnIpLogins
        {
            get => _showOwnIpLogins;
            set
            {
                SetProperty(ref _showOwnIpLogins, value);
                // Runs even when the value is unchanged, re-filtering and re-raising
                // ActiveFilterCount and ShowResetFilterButton.
                PresetFilterTypeChanged();
            }
        }

        public bool ShowIgnoredDevicesEntries
        {
            get => _showIgnoredDevicesEntries;
            set
            {
                SetProperty(ref _showIgnoredDevicesEntries, value);
                PresetFilterTypeChanged();
            }
        }

        /// <summary>
        /// Ignores the All preset. The default state (All inactive, every other preset active, both
        /// toggles on) therefore hides the button.
        /// </summary>
        public bool ShowResetFilterButton => !(ShowIgnoredDevicesEntries && ShowOwnIpLogins) || _presetFilterTypeViewModels.Any(x => !x.IsActive && x.PresetFilterType != LogPresetFilterType.All);

        public ICommand BackCommand => _mainViewModel.SelectViewCommand;

        public ICommand ResetFilterCommand { get; }

        public LogOverviewViewModel(IAbLog log, IMessageHub messageHub, DataService dataService, StorageService storageService, Language language, MainViewModel mainViewModel, Dispatcher dispatcher) : base(log, messageHub)
        {
            _dataService = dataService;
            _storageService = storageService;
            _mainViewModel = mainViewModel;
            _dispatcher = dispatcher;

            // Re-sorts the preset list by PresetFilterTypeString and re-raises the derived
            // properties when the language changes.
            language.LanguageChanged += (newLanguage) =>
            {
                InvokePropertyChanged(nameof(ActiveFilterCount));
                PresetFilterTypeChanged();
                _presetFilterTypeViewModelsCollectionSource.View.Refresh();
            };

            _logEntryViewModelsCollectionSource.Source = LogEntryViewModelsSource;
            _logEntryViewModelsCollectionSource.SortDescriptions.Add(new SortDescription(nameof(LogEntryViewModel.DateTime), ListSortDirection.Descending));
            _logEntryViewModelsCollectionSource.Filter += LogEntryViewModels_Filter;

            _presetFilterTypeViewModelsCollectionSource.Source = _presetFilterTypeViewModels;
            _presetFilterTypeViewModelsCollectionSource.SortDescriptions.Add(new SortDescription(nameof(LogPresetFilterTypeViewModel.PresetFilterTypeString), ListSortDirection.Ascending));

            // Presets must exist before the first filter pass, because LogEntryViewModels_Filter
            // hides entries that no active preset matches.
            InitPresetFilterViewModels();

            UpdateIgnoredNetworkDevices();

            ResetFilterCommand = new RelayCommand(ResetFilter);
        }

        protected override void SubscribeToMessages()
        {
            _messageHub.Subscribe<LogRefreshed>(LogRefreshed);
            _messageHub.Subscribe<DataRefreshed>(DataRefreshed);

            _messageHub.Subscribe<IgnoreDevice>(IgnoreDevice);
            _messageHub.Subscribe<SetPresetFilter>(SetPresetFilter);

            _messageHub.Subscribe<Disconnect>(Disconnect);

            _messageHub.Subscribe<ActiveMainViewViewChanged>(ActiveViewChanged);
        }

        private void ActiveViewChanged(ActiveMainViewViewChanged amvvc)
        {
            // Records the current time as the last log entry seen. It runs a pending refresh
            // before setting _viewIsActive, so a LogRefreshed arriving meanwhile only sets the
            // flag.
            if (amvvc.ActiveViewName.Equals("LogOverviewView"))
            {
                _storageService.WriteLastLogEntrySeen(DateTime.Now);

                if (_viewNeedsRefreshing)
                {
                    Refresh();
                }
                _viewIsActive = true;
            }
            else
            {
                _viewIsActive = false;
            }
        }

        private void Refresh()
        {
            // Invoke blocks the caller until the UI thread has run the block, so the flag is
            // cleared before Refresh returns.
            _dispatcher.Invoke(() =>
            {
                RefreshLogEntryViewModels();
                // Counts the entries still in the source; the background rebuild re-counts once
                // the new entries arrive.
                RefreshPresetFilterTypeViewModels();
                PresetFilterTypeChanged();
                // Rebuilding the entries finishes later on a background task, which clears the
                // reading flag once that work completes.
                _viewNeedsRefreshing = false;
            });
        }

        private void InitPresetFilterViewModels()
        {
            foreach (LogPresetFilterType presetFilterType in Enum.GetValues(typeof(LogPresetFilterType)))
            {
                // One view model per enum value. Only All starts inactive, and each one calls
                // PresetFilterTypeChanged back when toggled.
                var vm = new LogPresetFilterTypeViewModel(presetFilterType, presetFilterType != LogPresetFilterType.All, PresetFilterTypeChanged);
                _presetFilterTypeViewModels.Add(vm);
            }
        }

        private void LogEntryViewModels_Filter(object sender, FilterEventArgs e)
        {
            var logEntry = e.Item as LogEntryViewModel;

            // Shows an entry if at least one active preset matches its type. An entry matched only
            // by inactive presets is hidden.
            var showLogEntry = _presetFilterTypeViewModels?.Any(pft => pft.ShowLogType(logEntry.LogType) && pft.IsActive) ?? true;
            // The own-IP lookup runs only when ShowOwnIpLogins is off.
            var showLogEntryFromOwnIPAddress = ShowOwnIpLogins || !_storageService.IsLogEntryFromOwnIPAddress(logEntry.LogEntry);
            // Matches an ignored device by MAC or IP. Because of the short-circuit, the ignored
            // list is read only when ShowIgnoredDevicesEntries is off.
            var showLogEntryFromIgnoredNetworkDevice = ShowIgnoredDevicesEntries || !_ignoredNetworkDevices.Any(x => x.Mac.Equals(logEntry?.MacAddress) || x.Ip.Equals(logEntry?.IPAddress));
            e.Accepted = showLogEntry && showLogEntryFromOwnIPAddress && showLogEntryFromIgnoredNetworkDevice;
        }

        private void ResetFilter(object obj)
        {
            // Each setter already re-filters. The final PresetFilterTypeChanged covers the
            // IsActive changes made in the loop.
            ShowOwnIpLogins = true;
            ShowIgnoredDevicesEntries = true;
            foreach (var presetFilterTypeViewModel in _presetFilterTypeViewModels)
            {
                presetFilterTypeViewModel.IsActive = presetFilterTypeViewModel.PresetFilterType != LogPresetFilterType.All;
            }
            PresetFilterTypeChanged();
        }

        private void SetPresetFilter(SetPresetFilter setPresetFilter)
        {
            // Narrows the list to the requested preset type, hiding own-IP and ignored-device
            // entries. For example, Filter = X leaves only the X preset active.
            ShowIgnoredDevicesEntries = false;
            ShowOwnIpLogins = false;
            foreach (var presetFilterTypeViewModel in _presetFilterTypeViewModels)
            {
                presetFilterTypeViewModel.IsActive = presetFilterTypeViewModel.PresetFilterType == setPresetFilter.Filter;
            }
            PresetFilterTypeChanged();

            InvokePropertyChanged(nameof(LogOverviewViewModel));
        }

        private void Disconnect(Disconnect obj)
        {
            // The message may come in off the UI thread, like the refresh.
            _dispatcher.Invoke(() =>
            {
                LogEntryViewModelsSource.Clear();
                LogEntryViewModels.Refresh();
                IsReadingLogs = true;
            });
        }

        private void LogRefreshed(LogRefreshed obj)
        {
            // A null or empty log leaves the current list and the stale flag untouched.
            if (_dataService.LogEntries == null || _dataService.LogEntries.Count == 0)
            {
                return;
            }

            _viewNeedsRefreshing = true;
            if (_viewIsActive)
            {
                Refresh();
            }
        }

        private void RefreshPresetFilterTypeViewModels()
        {
            foreach (LogPresetFilterTypeViewModel vm in _presetFilterTypeViewModels)
            {
                // Counts over the whole source, not the filtered view, so each preset shows how
                // many entries it would match.
                var count = LogEntryViewModelsSource.Count(x => vm.ShowLogType(x.LogType));
                vm.UpdateCount(count);
            }
            _presetFilterTypeViewModelsCollectionSource.View.Refresh();
        }

        private void RefreshLogEntryViewModels()
        {
            // Runs fire-and-forget. Building the view models happens off the UI thread, and only
            // the collection changes are marshalled back through the dispatcher.
            _ = Task.Run(() =>
            {
                var logEntryViewModels = new List<LogEntryViewModel>();
                foreach (ILogEntry logEntry in _dataService.LogEntries)
                {
                    logEntryViewModels.Add(new LogEntryViewModel(logEntry));
                }
                return logEntryViewModels;
            }).ContinueWith((task) =>
            {
                _dispatcher.Invoke(() =>
                {
                    LogEntryViewModelsSource.Clear();
                    foreach (LogEntryViewModel logEntryViewModel in task.Result)
                    {
                        LogEntryViewModelsSource.Add(logEntryViewModel);
                    }
                    LogEntryViewModels.Refresh();
                    RefreshPresetFilterTypeViewModels();
                    PresetFilterTypeChanged();
                    // The only place the reading flag is cleared; Disconnect sets it back to true.
                    IsReadingLogs = false;
                });
            });
        }

        private void DataRefreshed(DataRefreshed obj)
        {
            // Only network data can change the IPs of ignored devices.
            if (obj.DataType == DataType.Network)
            {
                UpdateIgnoredNetworkDevices();
            }
        }

        private void IgnoreDevice(IgnoreDevice obj)
        {
            UpdateIgnoredNetworkDevices();
        }

        private void UpdateIgnoredNetworkDevices()
        {
            _ = Task.Run(() =>
            {
                var ignoredNetworkDevices = _storageService.GetIgnoredDevices(false);
                foreach (NetworkDevice ignoredDevice in ignoredNetworkDevices)
                {
                    // Takes each ignored device's current IP from the live network list by MAC, or
                    // "-" when the device isn't present.
                    ignoredDevice.Ip = _dataService.NetworkDevices.FirstOrDefault(x => x.Mac == ignoredDevice.Mac)?.Ip ?? "-";
                }
                // Replaces the whole list reference. The continuation then re-filters so the new
                // devices take effect.
                _ignoredNetworkDevices = ignoredNetworkDevices;
            }).ContinueWith((task) =>
            {
                _dispatcher.Invoke(() =>
                {
                    LogEntryViewModels.Refresh();
                });
            });
        }

        /// <summary>
        /// Common step after any filter change: re-filter the entries, then update the two derived
        /// properties.
        /// </summary>
        private void PresetFilterTypeChanged()
        {
            LogEntryViewModels.Refresh();
            InvokePropertyChanged(nameof(ActiveFilterCount));
            InvokePropertyChanged(nameof(ShowResetFilterButton));
        }
    }
}
