using System.Collections.Generic;
using System.Linq;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// The settings page where the user marks known devices, which then cause no notifications and
/// can be hidden in the log.
/// </summary>
public class DeviceWhitelistSettingsViewModel : RouterGuardBaseViewModel
{
    private readonly DataService _dataService;
    private readonly StorageService _storageService;
    private List<NetworkDeviceViewModel> _networkDeviceViewModels = new();

    /// <summary>
    /// Replaced as a whole on every refresh, so it may be set off the UI thread.
    /// </summary>
    public List<NetworkDeviceViewModel> NetworkDeviceViewModels
    {
        get => _networkDeviceViewModels;
        private set => SetProperty(ref _networkDeviceViewModels, value);
    }

    public DeviceWhitelistSettingsViewModel(IAbLog log, IMessageHub messageHub, DataService dataService, StorageService storageService) : base(log, messageHub)
    {
        _dataService = dataService;
        _storageService = storageService;
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<DataRefreshed>(x => { if (x.DataType == DataType.Network) Refresh(); });
        _messageHub.Subscribe<Disconnect>(x => NetworkDeviceViewModels = new());
    }

    private void Refresh()
    {
        NetworkDeviceViewModels = _dataService.NetworkDevices
            .Select(x => new NetworkDeviceViewModel(_messageHub, x, _storageService.GetIgnoredDevice(x)))
            .ToList();
    }
}
