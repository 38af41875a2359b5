/*
 * Renames one network device, identified by its MAC address, through DataService. It closes and
 * asks for a data refresh only when the router accepts the name. RenameCommand is enabled only
 * while no call is running and the new name passes the router's limits from RenamingHostInfo.
 */
using System;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// Gives a network device a new name on the router, within the length and characters the router
/// allows.
/// </summary>
public class RenameNetworkDeviceDialogViewModel : BaseDialogViewModel
{
    private readonly DataService _dataService;
    private string _newName;
    private bool _isBusy;
    private bool _isError;

    public string MacAddress { get; }
    public string OldName { get; }

    public string NewName
    {
        get => _newName;
        set => SetProperty(ref _newName, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set => SetProperty(ref _isBusy, value);
    }

    public bool IsError
    {
        get => _isError;
        private set => SetProperty(ref _isError, value);
    }

    public ICommand RenameCommand { get; }

    public RenameNetworkDeviceDialogViewModel(IAbLog log, IMessageHub messageHub, DataService dataService, string macAddress, string oldName) : base(log, messageHub, DialogType.RenameNetworkDevice)
    {
        _dataService = dataService;
        MacAddress = macAddress;
        OldName = oldName;
        // Starting from the old name keeps the command disabled until the user changes it.
        _newName = oldName;
        RenameCommand = new RelayCommand(Rename, x => !IsBusy && IsNewNameValid());
    }

    private bool IsNewNameValid()
    {
        var hostInfo = _dataService.RenamingHostInfo;
        // Without host info renaming stays disabled. Length bounds are inclusive: with a minimum
        // of 1 and a maximum of 63, a 63-character name passes and a 64-character one fails. Every
        // character must be in the allowed set.
        return hostInfo != null && !string.IsNullOrEmpty(NewName) && NewName != OldName
            && NewName.Length >= hostInfo.FriendlynameMinChars && NewName.Length <= hostInfo.FriendlynameMaxChars
            && NewName.All(x => hostInfo.HostnameAllowedChars.Contains(x));
    }

    private async void Rename(object obj)
    {
        _log?.Info("[CMD] Renaming network device");
        IsBusy = true;
        IsError = false;
        try
        {
            // A false result and an exception both leave the dialog open with an error.
            IsError = !await _dataService.SetFriendlyNameByMacAsync(MacAddress, NewName);
        }
        catch (Exception e)
        {
            _log?.Error("Error while renaming network device", e);
            IsError = true;
        }

        IsBusy = false;
        if (!IsError)
        {
            Close();
            // The device list shows the new name after the next refresh.
            _messageHub.Publish(new RefreshFritzBoxData());
        }
    }
}
