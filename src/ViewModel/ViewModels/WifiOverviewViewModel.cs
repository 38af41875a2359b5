/*
 * Keeps the router's Wi-Fi list and network device list for binding, and reloads each one from
 * DataService when a DataRefreshed message names its data type. A Disconnect message empties both
 * lists. Switching a Wi-Fi off takes two steps: the command publishes a confirmation dialog
 * message, and the WifiDisconnectDialogClosed answer calls DataService only on Yes. The passphrase
 * and rename commands also only publish dialog messages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// The router's Wi-Fi networks and network devices. Lists are replaced as a whole, so the data
/// messages may arrive on any thread.
/// </summary>
public class WifiOverviewViewModel : RouterGuardBaseViewModel
{
    private readonly DataService _dataService;
    private readonly MainViewModel _mainViewModel;
    private List<WifiModel> _wifiModels = new();
    private List<NetworkDevice> _networkDevices = new();

    public List<WifiModel> WifiModels
    {
        get => _wifiModels;
        private set => SetProperty(ref _wifiModels, value);
    }

    public List<NetworkDevice> NetworkDevices
    {
        get => _networkDevices;
        private set => SetProperty(ref _networkDevices, value);
    }

    public bool IsRenamingSupported => _dataService.IsRenamingSupported;

    public ICommand BackCommand => _mainViewModel.SelectViewCommand;
    /// <summary>
    /// Parameter: the WifiModel to switch; bind the switch one way, its state follows the data.
    /// </summary>
    public ICommand ToggleWifiCommand { get; }
    public ICommand SetPassphraseCommand { get; }
    public ICommand RenameDeviceCommand { get; }

    public WifiOverviewViewModel(IAbLog log, IMessageHub messageHub, DataService dataService, MainViewModel mainViewModel) : base(log, messageHub)
    {
        _dataService = dataService;
        _mainViewModel = mainViewModel;

        ToggleWifiCommand = new RelayCommand(ToggleWifi);
        // The parameter is cast to WifiModel, so any other type throws InvalidCastException.
        SetPassphraseCommand = new RelayCommand(x => _messageHub.Publish(new CreateDialogMessage(DialogType.SetWifiPassphrase, ((WifiModel)x).DeviceConnectionType)));
        // Rename is enabled only while DataService reports renaming support.
        RenameDeviceCommand = new RelayCommand(RenameDevice, x => IsRenamingSupported);
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<DataRefreshed>(DataRefreshed);
        _messageHub.Subscribe<WifiDisconnectDialogClosed>(WifiDisconnectDialogClosed);
        // Empty lists replace the old ones, so the views stop showing the disconnected router's
        // data.
        _messageHub.Subscribe<Disconnect>(x =>
        {
            WifiModels = new();
            NetworkDevices = new();
        });
    }

    private void DataRefreshed(DataRefreshed obj)
    {
        if (obj.DataType == DataType.Wifi)
        {
            // ToList makes a new list, so SetProperty sees a new reference and the view rebinds.
            // Later changes to the service's collection do not reach this copy.
            WifiModels = _dataService.WifiModels.ToList();
        }
        else if (obj.DataType == DataType.Network)
        {
            NetworkDevices = _dataService.NetworkDevices.ToList();
            // IsRenamingSupported is read from the service and not stored, so its change must be
            // raised by hand when network data arrives.
            InvokePropertyChanged(nameof(IsRenamingSupported));
        }
    }

    /// <summary>
    /// Switching a Wi-Fi off is confirmed first, switching it on is done at once.
    /// </summary>
    private void ToggleWifi(object obj)
    {
        var wifiModel = (WifiModel)obj;
        _log?.Info($"[CMD] Toggle Wi-Fi {wifiModel.DeviceConnectionType} (active: {wifiModel.IsActive})");
        if (wifiModel.IsActive)
        {
            // An active Wi-Fi stays on for now, and the user's answer is handled in
            // WifiDisconnectDialogClosed.
            _messageHub.Publish(new CreateDialogMessage(DialogType.WifiDisconnect, wifiModel.DeviceConnectionType));
        }
        else
        {
            _dataService.ToggleWifi(wifiModel.DeviceConnectionType, true);
        }
    }

    private void WifiDisconnectDialogClosed(WifiDisconnectDialogClosed obj)
    {
        if (obj.Result == MessageBoxResult.Yes)
        {
            _dataService.ToggleWifi(obj.DeviceConnectionType, false);
        }

        // A new list makes the switches read the state again after a No.
        WifiModels = _dataService.WifiModels.ToList();
    }

    private void RenameDevice(object obj)
    {
        var networkDevice = (NetworkDevice)obj;
        // The connection type is null because renaming targets a device by its MAC and current
        // name, not a Wi-Fi.
        _messageHub.Publish(new CreateDialogMessage(DialogType.RenameNetworkDevice, null, networkDevice.Mac, networkDevice.Name));
    }
}
