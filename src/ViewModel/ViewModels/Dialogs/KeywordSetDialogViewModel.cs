/*
 * Sends the typed passphrase for one connection type to DataService and closes only when the call
 * succeeds. IsBusy blocks a second send while one is running. IsError reports a refusal or an
 * exception. Both flags are reset at the start of each attempt.
 */
using System;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// Sets a new passphrase for one Wi-Fi; the dialog stays open with an error if the router did not
/// take it.
/// </summary>
public class KeywordSetDialogViewModel : BaseDialogViewModel
{
    private readonly DataService _dataService;
    private string _passphrase;
    private bool _isBusy;
    private bool _isError;

    public DeviceConnectionType DeviceConnectionType { get; }

    public string Passphrase
    {
        get => _passphrase;
        set => SetProperty(ref _passphrase, value);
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

    public ICommand SetCommand { get; }

    public KeywordSetDialogViewModel(IAbLog log, IMessageHub messageHub, DeviceConnectionType deviceConnectionType, DataService dataService) : base(log, messageHub, DialogType.SetWifiPassphrase)
    {
        DeviceConnectionType = deviceConnectionType;
        _dataService = dataService;
        SetCommand = new RelayCommand(SetPassphrase, x => !IsBusy && !string.IsNullOrWhiteSpace(Passphrase));
    }

    private async void SetPassphrase(object obj)
    {
        _log?.Info($"[CMD] Setting passphrase of {DeviceConnectionType}");
        IsBusy = true;
        IsError = false;
        try
        {
            // A false result and a thrown exception both end with IsError true, so the dialog
            // stays open either way.
            IsError = !await _dataService.SetWifiKeyAsync(DeviceConnectionType, Passphrase);
        }
        catch (Exception e)
        {
            _log?.Error($"Error while setting passphrase of {DeviceConnectionType}", e);
            IsError = true;
        }

        // Cleared after both outcomes so the user can try again.
        IsBusy = false;
        if (!IsError)
        {
            Close();
        }
    }
}
