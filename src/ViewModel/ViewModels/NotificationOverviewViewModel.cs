/*
 * Keeps the notification history list in step with storage and the message hub. StorageReady
 * rebuilds the whole list from StorageService, NotificationShown prepends single entries, and
 * Disconnect empties it. The commands act on the NotificationViewModel rows: marking read goes
 * through their MarkRead, and deleting all resets storage before clearing the list and announcing
 * it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Helper;
using RouterGuard.Model;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// The history of stored notifications of the connected router, newest first.
/// </summary>
public class NotificationOverviewViewModel : RouterGuardBaseViewModel
{
    private readonly StorageService _storageService;
    private readonly MainViewModel _mainViewModel;
    private ObservableCollection<NotificationViewModel> _notificationViewModelsSource = new();

    /// <summary>
    /// Replaced as a whole when the storage is (re)loaded, which can happen off the UI thread;
    /// single items are only added from NotificationShown, which arrives on the UI thread.
    /// </summary>
    public ObservableCollection<NotificationViewModel> NotificationViewModelsSource
    {
        get => _notificationViewModelsSource;
        private set => SetProperty(ref _notificationViewModelsSource, value);
    }

    public ICommand BackCommand => _mainViewModel.SelectViewCommand;
    public ICommand OpenCommand { get; }
    public ICommand MarkAllReadCommand { get; }
    public ICommand DeleteAllCommand { get; }

    public NotificationOverviewViewModel(IAbLog log, IMessageHub messageHub, StorageService storageService, MainViewModel mainViewModel) : base(log, messageHub)
    {
        _storageService = storageService;
        _mainViewModel = mainViewModel;

        OpenCommand = new RelayCommand(Open);
        MarkAllReadCommand = new RelayCommand(MarkAllRead);
        DeleteAllCommand = new RelayCommand(DeleteAll);
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<StorageReady>(x => Load());
        _messageHub.Subscribe<NotificationShown>(NotificationShown);
        // A fresh empty collection is swapped in, so no rows of the disconnected router stay
        // visible.
        _messageHub.Subscribe<Disconnect>(x => NotificationViewModelsSource = new());
    }

    private void Load()
    {
        // A null result from storage falls back to an empty list, so the view still receives a
        // new, empty collection.
        var notificationModels = _storageService.GetNotificationModels(true) ?? new();
        // Sorting by DateTime descending puts, e.g., a 10:05 entry above a 09:30 one, the same
        // order that Insert(0, ...) keeps for later arrivals.
        NotificationViewModelsSource = new(notificationModels.OrderByDescending(x => x.DateTime).Select(CreateViewModel));
    }

    private void NotificationShown(NotificationShown obj)
    {
        // Only stored types belong to the history.
        if (obj.NotificationModel.IsPersistentNotificationType)
        {
            // Inserting at index 0 keeps newest-first order without re-sorting the list.
            NotificationViewModelsSource.Insert(0, CreateViewModel(obj.NotificationModel));
        }
    }

    private NotificationViewModel CreateViewModel(NotificationModel notificationModel)
    {
        // The More Info button appears only for types that NotificationHelper can publish messages
        // for.
        return new NotificationViewModel(_log, _messageHub, notificationModel)
        {
            ShowMoreInfoButton = NotificationHelper.CanPublishMessagesForNotificationType(notificationModel.NotificationType)
        };
    }

    /// <summary>
    /// Marks the item read and opens the view it is about, if there is one.
    /// </summary>
    private void Open(object obj)
    {
        // Any other command parameter, including null, is ignored.
        if (obj is NotificationViewModel notificationViewModel)
        {
            notificationViewModel.MarkRead();
            NotificationHelper.PublishMessagesForNotificationType(_messageHub, notificationViewModel.NotificationType);
        }
    }

    private void MarkAllRead(object obj)
    {
        // MarkRead skips types that are not stored, so such rows stay unread after this loop.
        foreach (var notificationViewModel in NotificationViewModelsSource.Where(x => !x.IsRead).ToList())
        {
            notificationViewModel.MarkRead();
        }
    }

    private void DeleteAll(object obj)
    {
        _log?.Info("[CMD] Deleting all notifications");
        // Storage is reset before NotificationsDeleted is published, so any subscriber reading
        // storage then finds it empty.
        _storageService.ResetNotificationModels();
        NotificationViewModelsSource.Clear();
        _messageHub.Publish(new NotificationsDeleted());
    }
}
