/*
 * Keeps the router overview's counts and lists in step with DataService by reacting to hub
 * messages. Each DataRefreshed message rebuilds only the part named by its DataType, an ignore
 * change recounts the settings, and a firmware message copies the update flag. On Disconnect every
 * part is rebuilt from DataService as it stands and the update flag is reset. The commands only
 * publish messages, so refreshing and the firmware dialog are handled by their subscribers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Interfaces;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// The overview of the connected router: settings status, Wi-Fi and devices, firmware update.
/// Lists are replaced as a whole, so the data messages may arrive on any thread.
/// </summary>
public class DashboardViewModel : RouterGuardBaseViewModel
{
    private readonly DataService _dataService;
    private readonly MainViewModel _mainViewModel;
    private int _notOptimizedSettingsCount;
    private int _settingsCount;
    private int _connectedDevicesCount;
    private bool _isFirmwareUpdateAvailable;
    private List<WifiModel> _wifiModels = new();

    /// <summary>
    /// Available settings, children included, that are neither at their recommendation nor
    /// ignored.
    /// </summary>
    public int NotOptimizedSettingsCount
    {
        get => _notOptimizedSettingsCount;
        private set => SetProperty(ref _notOptimizedSettingsCount, value);
    }

    public int SettingsCount
    {
        get => _settingsCount;
        private set => SetProperty(ref _settingsCount, value);
    }

    public List<WifiModel> WifiModels
    {
        get => _wifiModels;
        private set => SetProperty(ref _wifiModels, value);
    }

    public int ConnectedDevicesCount
    {
        get => _connectedDevicesCount;
        private set => SetProperty(ref _connectedDevicesCount, value);
    }

    public bool IsFirmwareUpdateAvailable
    {
        get => _isFirmwareUpdateAvailable;
        private set => SetProperty(ref _isFirmwareUpdateAvailable, value);
    }

    /// <summary>
    /// Shares the main view model's command, so selecting a view here switches the same main view.
    /// </summary>
    public ICommand SelectViewCommand => _mainViewModel.SelectViewCommand;
    public ICommand RefreshCommand { get; }
    public ICommand ShowFirmwareUpdateCommand { get; }

    public DashboardViewModel(IAbLog log, IMessageHub messageHub, DataService dataService, MainViewModel mainViewModel) : base(log, messageHub)
    {
        _dataService = dataService;
        _mainViewModel = mainViewModel;

        RefreshCommand = new RelayCommand(x => _messageHub.Publish(new RefreshFritzBoxData()));
        ShowFirmwareUpdateCommand = new RelayCommand(x => _messageHub.Publish(new CreateDialogMessage(DialogType.FirmwareUpdate)));
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<DataRefreshed>(DataRefreshed);
        _messageHub.Subscribe<SettingIgnoreChanged>(x => RefreshSettingsCount());
        _messageHub.Subscribe<IsFirmwareUpdateAvailableChanged>(x => IsFirmwareUpdateAvailable = _dataService.IsFirmwareUpdateAvailable);
        // Monitoring stops and its data is cleared before Disconnect is published.
        _messageHub.Subscribe<Disconnect>(x =>
        {
            RefreshSettingsCount();
            RefreshWifi();
            RefreshNetwork();
            IsFirmwareUpdateAvailable = false;
        });
    }

    private void DataRefreshed(DataRefreshed obj)
    {
        // Other data types, such as BarringCalls, leave the dashboard unchanged.
        switch (obj.DataType)
        {
            case DataType.Settings:
                RefreshSettingsCount();
                break;
            case DataType.Wifi:
                RefreshWifi();
                break;
            case DataType.Network:
                RefreshNetwork();
                break;
        }
    }

    private void RefreshSettingsCount()
    {
        // Flattening first means each child is filtered on its own availability, even under an
        // unavailable parent. Example: an available parent off its recommendation with two
        // available children, one at its recommendation, none ignored, gives SettingsCount 3 and
        // NotOptimizedSettingsCount 2.
        var settings = Flatten(_dataService.Settings.ToList()).Where(x => x.IsAvailable).ToList();
        SettingsCount = settings.Count;
        NotOptimizedSettingsCount = settings.Count(x => !x.IsSetToRecommendation() && !x.IsSettingIgnored());
    }

    private void RefreshWifi()
    {
        // A new list each time, so the bound list does not change under the view when
        // DataService's collection does.
        WifiModels = _dataService.WifiModels.ToList();
    }

    private void RefreshNetwork()
    {
        ConnectedDevicesCount = _dataService.NetworkDevices.Count(x => x.IsConnected);
    }

    private static IEnumerable<ISetting> Flatten(IEnumerable<ISetting> settings)
    {
        // Depth-first, each setting before its children; Children is enumerated for every setting,
        // leaves included.
        return settings.SelectMany(x => new[] { x }.Concat(Flatten(x.Children)));
    }
}
