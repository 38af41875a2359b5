using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;
using SessionIdStatus = RouterGuard.Model.SessionIdResult.SessionIdStatus;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// Logs in to the selected router, to one entered by address, or to the stored one at start and
/// after network changes. A successful login is remembered and starts the monitoring.
/// </summary>
public class LoginViewModel : RouterGuardBaseViewModel
{
    private static readonly TimeSpan _retryInterval = TimeSpan.FromSeconds(5);

    private readonly ActiveFritzBoxService _activeFritzBoxService;
    private readonly ICredentialStorageService _credentialStorageService;
    private readonly AppSettings _appSettings;
    private string _userName;
    private string _password;
    private string _ipAddress;
    private string _modelName;
    private bool _isNewDesign;
    private bool _isLoggingIn;
    private bool _isCredentialError;
    private bool _isConnectionError;

    /// <summary>
    /// May stay empty; the router then picks its user.
    /// </summary>
    public string UserName
    {
        get => _userName;
        set => SetProperty(ref _userName, value);
    }

    /// <summary>
    /// Bound through PasswordBoxHelper.
    /// </summary>
    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    /// <summary>
    /// The router's address, entered when no router was selected.
    /// </summary>
    public string IpAddress
    {
        get => _ipAddress;
        set => SetProperty(ref _ipAddress, value);
    }

    public string ModelName
    {
        get => _modelName;
        private set => SetProperty(ref _modelName, value);
    }

    public bool IsNewDesign
    {
        get => _isNewDesign;
        private set => SetProperty(ref _isNewDesign, value);
    }

    public bool IsManualLogin => !_activeFritzBoxService.IsDeviceSet;

    public bool IsLoggingIn
    {
        get => _isLoggingIn;
        private set => SetProperty(ref _isLoggingIn, value);
    }

    /// <summary>
    /// The router refused the user name or password.
    /// </summary>
    public bool IsCredentialError
    {
        get => _isCredentialError;
        private set => SetProperty(ref _isCredentialError, value);
    }

    /// <summary>
    /// The router could not be reached.
    /// </summary>
    public bool IsConnectionError
    {
        get => _isConnectionError;
        private set => SetProperty(ref _isConnectionError, value);
    }

    public ICommand LoginCommand { get; }
    public ICommand BackCommand { get; }
    public ICommand ShowFaqCommand { get; }

    public LoginViewModel(IAbLog log, IMessageHub messageHub, ActiveFritzBoxService activeFritzBoxService, ICredentialStorageService credentialStorageService, AppSettings appSettings) : base(log, messageHub)
    {
        _activeFritzBoxService = activeFritzBoxService;
        _credentialStorageService = credentialStorageService;
        _appSettings = appSettings;

        // The login blocks on the network, so it runs off the UI thread.
        LoginCommand = new RelayCommand(x => Task.Run(LoginAsync), x => !IsLoggingIn);
        BackCommand = new RelayCommand(Back);
        ShowFaqCommand = new RelayCommand(x => _messageHub.Publish(new ShowFaqEntry(FaqType.AccessFailed, ViewContainer.MainWindow)));
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<ConnectToStoredConnection>(x => Task.Run(() => ConnectToStoredConnectionAsync(x.Connection)));
        _messageHub.Subscribe<ClearLoginFormRequested>(ClearLoginForm);
        _messageHub.Subscribe<ActiveFritzBoxChanged>(x => RefreshFritzBox());
    }

    private async Task LoginAsync()
    {
        _log?.Info("[CMD] Login clicked");
        SetLoggingIn(true);
        try
        {
            ShowResult(await TryLoginAsync(IpAddress, !_activeFritzBoxService.IsDeviceSet, true));
        }
        catch (Exception e)
        {
            _log?.Error("Error while logging in", e);
        }

        SetLoggingIn(false);
    }

    /// <summary>
    /// Network errors are retried for AppSettings.TryToConnectDurationMin minutes, e.g. while the
    /// network comes up after a resume.
    /// </summary>
    private async Task ConnectToStoredConnectionAsync(FritzBoxConnection connection)
    {
        if (IsLoggingIn)
        {
            return;
        }

        _log?.Info($"Connecting to stored router '{connection.Name}' ({connection.IPAddress})");
        SetLoggingIn(true);
        ModelName = connection.Name;
        IpAddress = connection.IPAddress;
        var hasCredentials = _credentialStorageService.RestoreCredentials(connection.UDN, out var userName, out var password);
        UserName = userName;
        Password = password;

        var until = DateTime.UtcNow.AddMinutes(_appSettings.TryToConnectDurationMin);
        try
        {
            SessionIdStatus? status;
            while ((status = await TryLoginAsync(connection.IPAddress, true, hasCredentials)) == SessionIdStatus.NetworkError && DateTime.UtcNow < until)
            {
                await Task.Delay(_retryInterval);
            }

            ShowResult(status);
        }
        catch (Exception e)
        {
            _log?.Error("Error while connecting to the stored router", e);
        }

        SetLoggingIn(false);
    }

    /// <summary>
    /// One attempt: makes the router at the address the active one if asked, then logs in. Null
    /// means no login took place: the firmware is too old, or no credentials are known yet.
    /// </summary>
    private async Task<SessionIdStatus?> TryLoginAsync(string ipAddress, bool createFritzBox, bool login)
    {
        if (createFritzBox)
        {
            var fritzBox = IPAddress.TryParse(ipAddress, out var address) ? await FritzBox.CreateDeviceAsync(_log, address, Constants.TR64DefaultPort) : null;
            if (fritzBox == null)
            {
                return SessionIdStatus.NetworkError;
            }

            if (!fritzBox.IsSupported)
            {
                _log?.Warn($"Firmware {fritzBox.FirmwareVersion} of '{fritzBox.ModelName}' is not supported");
                _messageHub.Publish(new CreateDialogMessage(DialogType.FirmwareUpdateRequired));
                return null;
            }

            _messageHub.Publish(new SetActiveFritzBox(fritzBox));
        }

        if (!login)
        {
            return null;
        }

        // An empty user name is replaced by the user the router offers.
        var userName = UserName;
        var result = HttpFritzBoxConnector.GetSessionId(ref userName, Password, _activeFritzBoxService.IP.ToString());
        if (result.Status == SessionIdStatus.Success)
        {
            LoggedIn(userName, result.SessionId);
        }
        else
        {
            _log?.Warn($"Login failed ({result.Status}). Error message: {result.ErrorMessage}");
        }

        return result.Status;
    }

    /// <summary>
    /// Remembers the router and its credentials, opens its storage and starts the monitoring.
    /// </summary>
    private void LoggedIn(string userName, string sessionId)
    {
        var udn = _activeFritzBoxService.UDN;
        _log?.Info($"Logged in to '{_activeFritzBoxService.ModelName}'");
        _credentialStorageService.StoreCredentials(udn, userName, Password);
        _activeFritzBoxService.SaveFritzBoxConnection(_activeFritzBoxService.ModelName, _activeFritzBoxService.IP.ToString(), udn);
        _messageHub.Publish(new Connect(udn, _activeFritzBoxService.OwnIpsInSubnet));
        _messageHub.Publish(new UpdateAutostartEntry());
        _messageHub.Publish(new SwitchView(ViewNames.MainView, ViewContainer.MainWindow));
        _messageHub.Publish(new UpdateSessionId(sessionId));
    }

    private void ShowResult(SessionIdStatus? status)
    {
        IsCredentialError = status == SessionIdStatus.Failed;
        IsConnectionError = status == SessionIdStatus.NetworkError;
    }

    private void SetLoggingIn(bool isLoggingIn)
    {
        IsLoggingIn = isLoggingIn;
        _messageHub.Publish(new LoginStateChanged(isLoggingIn));
    }

    private void Back(object obj)
    {
        _messageHub.Publish(new ClearActiveFritzBox());
        RefreshFritzBox();
        _messageHub.Publish(new SwitchView(ViewNames.FritzBoxSelectionView, ViewContainer.MainWindow));
    }

    private void ClearLoginForm(ClearLoginFormRequested obj)
    {
        UserName = null;
        Password = null;
        IpAddress = null;
        ShowResult(null);
        RefreshFritzBox();
    }

    private void RefreshFritzBox()
    {
        ModelName = _activeFritzBoxService.ModelName;
        IsNewDesign = _activeFritzBoxService.IsNewDesign;
        InvokePropertyChanged(nameof(IsManualLogin));
    }
}
