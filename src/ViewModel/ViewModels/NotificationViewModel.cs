using System;
using System.Windows.Input;
using AbCommons.Commands;
using AbDefault;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Helper;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// One notification: the toast, a row of the notification history and a row of the notification
/// settings all show a NotificationModel through this class.
/// </summary>
public class NotificationViewModel : RouterGuardBaseViewModel
{
    private const string _translationPrefix = "RouterGuard.Notification.";

    private readonly NotificationModel _notificationModel;
    private bool _isActive = true;
    private bool _showConfigureButton;
    private bool _showMoreInfoButton;

    /// <summary>
    /// Raised when the user has answered the toast through one of its buttons.
    /// </summary>
    public event Action<NotificationResult> Result;

    public NotificationModel NotificationModel => _notificationModel;
    public NotificationType NotificationType => _notificationModel.NotificationType;
    public NotificationLevel NotificationLevel => _notificationModel.NotificationLevel;
    public DateTime DateTime => _notificationModel.DateTime.ToLocalTime();
    public bool IsRead => _notificationModel.IsRead;

    /// <summary>
    /// Keys are "RouterGuard.Notification.&lt;NotificationType&gt;.Title" and ".Text"; the text is
    /// formatted with the model's value, e.g. a count of logins or a MAC address.
    /// </summary>
    public string Title => AbstractApplication.Language.GetTranslation(_translationPrefix + NotificationType + ".Title");
    public string Text => string.Format(AbstractApplication.Language.GetTranslation(_translationPrefix + NotificationType + ".Text"), _notificationModel.Value);

    /// <summary>
    /// In the notification settings: false while the user ignores this type.
    /// </summary>
    public bool IsActive
    {
        get => _isActive;
        set => SetProperty(ref _isActive, value);
    }

    public bool ShowConfigureButton
    {
        get => _showConfigureButton;
        set => SetProperty(ref _showConfigureButton, value);
    }

    public bool ShowMoreInfoButton
    {
        get => _showMoreInfoButton;
        set => SetProperty(ref _showMoreInfoButton, value);
    }

    public ICommand CloseCommand { get; }
    public ICommand ConfigureCommand { get; }
    public ICommand MoreInfoCommand { get; }
    public ICommand MarkReadCommand { get; }
    public ICommand ToggleActiveCommand { get; }

    public NotificationViewModel(IAbLog log, IMessageHub messageHub, NotificationModel notificationModel) : base(log, messageHub)
    {
        _notificationModel = notificationModel;

        CloseCommand = new RelayCommand(x => Result?.Invoke(NotificationResult.Close));
        ConfigureCommand = new RelayCommand(Configure);
        MoreInfoCommand = new RelayCommand(MoreInfo);
        MarkReadCommand = new RelayCommand(x => MarkRead(), x => !IsRead);
        ToggleActiveCommand = new RelayCommand(ToggleActive);
    }

    public NotificationViewModel(IAbLog log, IMessageHub messageHub, NotificationModel notificationModel, bool isIgnored) : this(log, messageHub, notificationModel)
    {
        _isActive = !isIgnored;
    }

    public void LanguageChanged()
    {
        InvokePropertyChanged(nameof(Title));
        InvokePropertyChanged(nameof(Text));
    }

    /// <summary>
    /// Only stored notifications are marked, because StorageService updates the stored copy.
    /// </summary>
    public void MarkRead()
    {
        if (IsRead || !_notificationModel.IsPersistentNotificationType)
        {
            return;
        }

        _notificationModel.IsRead = true;
        InvokePropertyChanged(nameof(IsRead));
        _messageHub.Publish(new NotificationRead(_notificationModel));
    }

    /// <summary>
    /// Opens the notification settings in the main view.
    /// </summary>
    private void Configure(object obj)
    {
        _log?.Info($"[CMD] Configure notification {NotificationType}");
        _messageHub.Publish(new ShowApplication());
        _messageHub.Publish(new SwitchView(ViewNames.SettingsView, ViewContainer.MainView));
        _messageHub.Publish(new SwitchView(ViewNames.NotificationSettingsView, ViewContainer.SettingsView));
        Result?.Invoke(NotificationResult.Close);
    }

    /// <summary>
    /// Opens the view the notification is about; for a trial notice bringing the window to front
    /// shows the trial screen.
    /// </summary>
    private void MoreInfo(object obj)
    {
        _log?.Info($"[CMD] More info on notification {NotificationType}");
        MarkRead();
        _messageHub.Publish(new ShowApplication());
        NotificationHelper.PublishMessagesForNotificationType(_messageHub, NotificationType);
        Result?.Invoke(NotificationResult.Close);
    }

    /// <summary>
    /// A single switch in the notification settings; the bulk switches publish on their own.
    /// </summary>
    private void ToggleActive(object obj)
    {
        IsActive = !IsActive;
        _messageHub.Publish(new IgnoreNotification(NotificationType, !IsActive));
    }
}
