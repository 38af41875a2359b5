/*
 * Backs the notification settings page with one NotificationViewModel per notification model,
 * split into a critical list and a misc list sorted by title, plus one master switch per level.
 * The lists are built once, the first time the page is shown, either through a main-view change or
 * through a switch inside the settings container. Master switches and individual items are kept in
 * step through IgnoreNotification messages. A switch publishes one message per item it changes,
 * and an incoming message updates the matching item and recomputes the switch for that item's
 * level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using AbCommons.Commands;
using AbLanguage;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Helper;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels;

public class NotificationSettingsViewModel : RouterGuardBaseViewModel
{
    private readonly StorageService _storageService;
    private readonly Language _language;

    private readonly CollectionViewSource _criticalNotificationViewModels = new ();
    private readonly CollectionViewSource _miscNotificationViewModels = new ();
        
    private bool _criticalNotificationsStatus;
    private bool _miscNotificationsStatus;
    /// <summary>
    /// Token of this instance's IgnoreNotification subscription; ToggleNotifications drops and
    /// renews it, so the value changes on every toggle.
    /// </summary>
    private Guid _ignoreNotificationGuid;

    /// <summary>
    /// Guards CreateNotificationViewModels so the items, the sort orders and the LanguageChanged
    /// handler are created only once.
    /// </summary>
    private bool _initialized;

    public ICommand ToggleCriticalNotificationsCommand { get; }
    public ICommand ToggleMiscNotificationsCommand { get; }


    public ICollectionView CriticalNotificationViewModels => _criticalNotificationViewModels.View;
    public ICollectionView MiscNotificationViewModels => _miscNotificationViewModels.View;
        
    public bool CriticalNotificationsStatus
    {
        get => _criticalNotificationsStatus;
        set => SetProperty(ref _criticalNotificationsStatus, value);
    }

    public bool MiscNotificationsStatus
    {
        get => _miscNotificationsStatus;
        set => SetProperty(ref _miscNotificationsStatus, value);
    }
        
    /// <summary>
    /// Null until the page is first shown, so the members below check for null to cope with toggles
    /// or messages that arrive before that.
    /// </summary>
    public ObservableCollection<NotificationViewModel> NotificationViewModelsSource { get; private set; }

    public NotificationSettingsViewModel(IAbLog log, IMessageHub messageHub, StorageService storageService, Language language) : base(log, messageHub)
    {
        _storageService = storageService;
        _language = language;

        ToggleCriticalNotificationsCommand = new RelayCommand(x => ToggleNotifications(NotificationLevel.Critical));
        ToggleMiscNotificationsCommand = new RelayCommand(x => ToggleNotifications(NotificationLevel.Misc));
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<ActiveMainViewViewChanged>(ActivateView);
        _messageHub.Subscribe<SwitchView>(SwitchView);
            
        _ignoreNotificationGuid = _messageHub.Subscribe<IgnoreNotification>(IgnoreNotification);
    }

    private void ActivateView(ActiveMainViewViewChanged obj)
    {
        // Either message can be the first sign that the page is visible; both lead to the same
        // one-time build.
        if(obj.ActiveViewName.Equals("NotificationSettingsView"))
        {
            CreateNotificationViewModels();
        }
    }
        
    private void SwitchView(SwitchView switchView)
    {
        if(switchView.ViewContainer.Equals(ViewContainer.SettingsView) && switchView.View.Equals("NotificationSettingsView"))
        {
            CreateNotificationViewModels();
        }
    }
        
    private void CreateNotificationViewModels()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
            
        var notificationViewModels = new List<NotificationViewModel>();
        var notificationModels = NotificationHelper.GetNotificationModels();
        foreach (var notificationModel in notificationModels)
        {
            notificationViewModels.Add(new NotificationViewModel(_log, _messageHub, notificationModel, _storageService.GetIgnoredNotification(notificationModel.NotificationType, false)));
        }

        NotificationViewModelsSource = new ObservableCollection<NotificationViewModel>(notificationViewModels);

        // Each Source is a filtered sequence over NotificationViewModelsSource, so the two lists
        // split the same item instances by level.
        _criticalNotificationViewModels.Source = NotificationViewModelsSource.Where(x => x.NotificationLevel == NotificationLevel.Critical);
        _criticalNotificationViewModels.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
        _miscNotificationViewModels.Source = NotificationViewModelsSource.Where(x => x.NotificationLevel == NotificationLevel.Misc);
        _miscNotificationViewModels.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
            
        // Each master switch starts on when at least one item of its level is active.
        UpdateNotificationLevelStatus(NotificationLevel.Critical);
        UpdateNotificationLevelStatus(NotificationLevel.Misc);

        // Subscribed only once because of the _initialized guard; items reload their texts and
        // both views refresh so the title sort follows the new language.
        _language.LanguageChanged += (_) =>
        {
            NotificationViewModelsSource.ToList().ForEach(x => x.LanguageChanged());
            CriticalNotificationViewModels.Refresh();
            MiscNotificationViewModels.Refresh();
        };

        // Setting a CollectionViewSource's Source replaces its View, so bindings to these
        // properties must be told to read them again.
        InvokePropertyChanged(nameof(CriticalNotificationViewModels));
        InvokePropertyChanged(nameof(MiscNotificationViewModels));
    }

    private void ToggleNotifications(NotificationLevel notificationLevel)
    {
        // The own subscription is removed while this method publishes its per-item messages, so
        // those messages are not handled here and cannot recompute the switch state halfway
        // through; the subscription is restored at the end.
        _messageHub.Unsubscribe(_ignoreNotificationGuid);
            
        switch (notificationLevel)
        {
            case NotificationLevel.Critical:
                // The switch flips first and its new value is pushed to every item of the level.
                // Example: Critical is off with three inactive critical items; toggling turns the
                // switch on, sets all three active and publishes three IgnoreNotification messages
                // with Ignore false.
                CriticalNotificationsStatus = !CriticalNotificationsStatus;
                UpdateNotificationsViewModelsForNotificationLevel(notificationLevel, CriticalNotificationsStatus);
                InvokePropertyChanged(nameof(CriticalNotificationsStatus));
                CriticalNotificationViewModels?.Refresh();
                break;
            case NotificationLevel.Misc:
                MiscNotificationsStatus = !MiscNotificationsStatus;
                UpdateNotificationsViewModelsForNotificationLevel(notificationLevel, MiscNotificationsStatus);
                InvokePropertyChanged(nameof(MiscNotificationsStatus));
                MiscNotificationViewModels?.Refresh();
                break;
            default:
                break;
        }

        _ignoreNotificationGuid = _messageHub.Subscribe<IgnoreNotification>(IgnoreNotification);
    }

    private void UpdateNotificationsViewModelsForNotificationLevel(NotificationLevel notificationLevel, bool status)
    {
        // Only items whose state differs from the target are touched, so items that already match
        // publish nothing; if no items are built yet the method returns at once.
        var notificationViewModels = NotificationViewModelsSource?
            .Where(x => x.NotificationLevel == notificationLevel && x.IsActive != status);

        if (notificationViewModels is null)
        {
            return;
        }

        foreach (var notificationViewModel in notificationViewModels)
        {
            notificationViewModel.IsActive = status;
            // Ignore is published as the inverse of the item's new active state.
            _messageHub.Publish(new IgnoreNotification(notificationViewModel.NotificationType, !notificationViewModel.IsActive));
        }
    }

    /// <summary>
    /// Handles IgnoreNotification from other publishers: the matching item takes the opposite of
    /// Ignore and its level's master switch is recomputed. A type with no item, or a list that is
    /// not built yet, changes nothing.
    /// </summary>
    private void IgnoreNotification(IgnoreNotification obj)
    {
        var notificationViewModel = NotificationViewModelsSource?.FirstOrDefault(x => x.NotificationType == obj.NotificationType);
        if(notificationViewModel is not null)
        {
            notificationViewModel.IsActive = !obj.Ignore;
                
            UpdateNotificationLevelStatus(notificationViewModel.NotificationLevel);
        }
    }
        
    /// <summary>
    /// A level's switch is on when any item of that level is active, and off when none is or the
    /// list is not built. Example: with two misc items and one active, MiscNotificationsStatus is
    /// true; turning that one off makes it false. Other levels leave both switches unchanged.
    /// </summary>
    private void UpdateNotificationLevelStatus(NotificationLevel notificationLevel)
    {
        switch (notificationLevel)
        {
            case NotificationLevel.Critical:
                CriticalNotificationsStatus = NotificationViewModelsSource?.Where(x => x.NotificationLevel == NotificationLevel.Critical).Any(y => y.IsActive) ?? false;
                break;
            case NotificationLevel.Misc:
                MiscNotificationsStatus = NotificationViewModelsSource?.Where(x => x.NotificationLevel == NotificationLevel.Misc).Any(y => y.IsActive) ?? false;
                break;
            default:
                return;
        }
    }
}
