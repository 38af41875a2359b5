/*
 * Drives tray-icon notifications from hub messages. Start sets up the base tray handling and
 * subscribes to storage readiness, direct ShowNotification requests and service-state changes.
 * Once storage is ready, it shows the start-up notifications and subscribes to log, data and
 * disconnect messages. Log notifications wait for the first network-device refresh and a log
 * refresh. After that, each log refresh checks entries newer than the stored last check for logins
 * and new devices, then moves the check time forward. Every notification goes through
 * ShowNotificationInternal, which stamps it, stores it if persistent, and shows its control on the
 * dispatcher.
 */
using AbLanguage;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.ViewModel.ViewModels;
using RouterGuard.View.Controls;
using AbNotification;
using RouterGuard.Helper;
using AbTelemetry;

namespace RouterGuard.Services
{
  public class NotificationService : BaseNotificationService, IStartable
  {
    /// <summary>
    /// Passed to the base class; CreateContextMenu reads the two menu keys back through
    /// _translationKeys.
    /// </summary>
    private static readonly Dictionary<string, string> _notificationTranslationKeys = new Dictionary<string, string>
    {
      { "ShowMenuItemString", "RouterGuard.Notification.Open" },
      { "ExitMenuItemString", "RouterGuard.Notification.Close" },
      { "StartNotificationString", null },
      { "AppNameString", "RouterGuard.AppName" }
    };

    private readonly ActiveFritzBoxService _activeFritzBoxService;
    private readonly StorageService _storageService;
    private readonly DataService _dataService;
    private readonly IMessageHub _messageHub;
    private readonly Dispatcher _dispatcher;

    private bool _networkDevicesReady;
    private bool _logsReady;
    /// <summary>
    /// Guards both ready flags, so a setter's write and the readiness check it triggers happen as
    /// one step.
    /// </summary>
    private readonly object _logLock = new object();

    /// <summary>
    /// Setting either flag re-checks readiness under the lock. The checks themselves run on a
    /// background task, so the lock is released before any entries are processed.
    /// </summary>
    public bool NetworkDevicesReady
    {
      get => _networkDevicesReady;
      private set
      {
        lock (_logLock)
        {
          _networkDevicesReady = value;
          ShowLogNotifications();
        }
      }
    }

    public bool LogsReady
    {
      get => _logsReady;
      private set
      {
        lock (_logLock)
        {
          _logsReady = value;
          ShowLogNotifications();
        }
      }
    }

    /// <summary>
    /// Types that also refresh the tray status when they arrive through a ShowNotification message.
    /// </summary>
    private readonly NotificationType[] _errorNotificationTypes = new[]
    {
      NotificationType.ConnectionError, NotificationType.CredentialError, NotificationType.FailedLogin,
      NotificationType.NotInNetwork
    };


    public NotificationService(IAbLog log, IMessageHub messageHub, DataService dataService, ActiveFritzBoxService activeFritzBoxService,
      StorageService storageService, NotificationManager notificationManager, Language language, Dispatcher dispatcher) :
      base(log, language, notificationManager, _notificationTranslationKeys)
    {
      _messageHub = messageHub;
      _dataService = dataService;
      _activeFritzBoxService = activeFritzBoxService;
      _storageService = storageService;
      _dispatcher = dispatcher;
    }

    public void Start()
    {
      // base.OnStart runs the base class's start logic, not this class's override. The override
      // runs later in StorageReady, because it reads ignored-notification settings from storage.
      base.OnStart();

      _messageHub.Subscribe<StorageReady>(StorageReady);
      _messageHub.Subscribe<ShowNotification>(ShowNotification);
      _messageHub.Subscribe<DataServiceStateChanged>(_ => UpdateStatusTrayIcon());

      _log?.Debug("NotificationService started");
    }

    /// <summary>
    /// Both captions are format strings with the application name inserted. Exit shuts the
    /// application down through an asynchronous dispatcher call.
    /// </summary>
    protected override ContextMenu CreateContextMenu()
    {
      var contextMenu =
        new ContextMenu { Style = Application.Current.FindResource("RouterGuardContextMenuStyle") as Style};

      var item1 = new MenuItem { Header = string.Format(_language.GetTranslation(_translationKeys["ShowMenuItemString"]), _appName) };
      item1.Click += (a, b) => _messageHub.Publish(new ShowApplication());

      var item2 = new MenuItem { Header = string.Format(_language.GetTranslation(_translationKeys["ExitMenuItemString"]), _appName) };
      item2.Click += (a, b) =>
        Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() => Application.Current.Shutdown()));

      contextMenu.Items.Add(item1);
      contextMenu.Items.Add(item2);

      return contextMenu;
    }

    protected override void DoubleClick(object obj)
    {
      _messageHub.Publish(new ShowApplication());
    }

    /// <summary>
    /// The start notification is shown with duration 5000 and the reminder with 10000, against the
    /// default of 20000. Example: a last-shown time 31 days ago passes the over-30-days test and
    /// shows the reminder, but exactly 30 days does not.
    /// </summary>
    protected override void OnStart()
    {
      if (!_storageService.GetIgnoredNotification(NotificationType.RouterGuardStarted))
      {
        var notificationModel = new NotificationModel(NotificationType.RouterGuardStarted);
        ShowNotificationInternal(notificationModel, null, 5000);
      }

      if (!_storageService.GetIgnoredNotification(NotificationType.Reminder))
      {
        if ((DateTime.UtcNow - App.Settings.LastNotificationShown).TotalDays > 30)
        {
          var notificationModel = new NotificationModel(NotificationType.Reminder);
          ShowNotificationInternal(notificationModel, null, 10000);
        }
      }
    }

    /// <summary>
    /// Subscribed only after storage is ready, so log and data refreshes published before that are
    /// not acted on.
    /// </summary>
    private void SubscribeToMessages()
    {
      _messageHub.Subscribe<LogRefreshed>(LogRefreshed);
      _messageHub.Subscribe<DataRefreshed>(DataRefreshed);
      _messageHub.Subscribe<Disconnect>(Disconnect);
    }

    private void StorageReady(StorageReady obj)
    {
      // OnStart and the subscriptions run on the dispatcher thread, whatever thread delivered the
      // message.
      _dispatcher.Invoke(() =>
      {
        OnStart();
        SubscribeToMessages();
      });
    }

    private void ShowNotification(ShowNotification obj)
    {
      _log?.Info($"Showing notification {obj.NotificationType}");

      if (!_storageService.GetIgnoredNotification(obj.NotificationType))
      {
        var notificationModel = new NotificationModel(obj.NotificationType);
        ShowNotificationInternal(notificationModel, obj.Value);
      }

      // The tray status is refreshed for error types even when the notification itself is ignored.
      if (_errorNotificationTypes.Contains(obj.NotificationType)) UpdateStatusTrayIcon();
    }

    /// <summary>
    /// Stamps the time, a new Guid and the value, and stores the model before the switch. A type
    /// the switch does not list therefore throws NotSupportedException after it has been stored.
    /// </summary>
    private void ShowNotificationInternal(NotificationModel notificationModel, object value = null, int duration = 20000)
    {
      notificationModel.DateTime = DateTime.UtcNow;
      notificationModel.Guid = Guid.NewGuid();
      notificationModel.Value = value;
      StoreNotification(notificationModel);

      var vm = new NotificationViewModel(_log, _messageHub, notificationModel);

      switch (notificationModel.NotificationType)
      {
        case NotificationType.FailedLogin:
        case NotificationType.SuccessfulLogin:
        case NotificationType.NewDeviceDetected:
        case NotificationType.FirmwareUpdateAvailable:
        case NotificationType.NewScamNumbersAdded:
          vm.ShowConfigureButton = true;
          vm.ShowMoreInfoButton = true;
          break;
        case NotificationType.CredentialError:
        case NotificationType.Reminder:
        case NotificationType.NotInNetwork:
          vm.ShowConfigureButton = true;
          break;
        case NotificationType.Trial:
          vm.ShowMoreInfoButton = true;
          break;
        case NotificationType.ConnectionError:
        case NotificationType.RouterGuardStarted:
          break;
        default:
          throw new NotSupportedException("Unsupported NotificationType provided");
      }

      // When the user responds, the current notification is cleared on the dispatcher thread.
      vm.Result += result => _dispatcher.Invoke(() => ClearCurrentNotification());

      // The control is created and shown on the dispatcher because WPF controls belong to the UI
      // thread. NotificationShown is published just before the control is displayed.
      _dispatcher.Invoke(() =>
      {
        var control = new NotificationControl { DataContext = vm };
        _messageHub.Publish(new NotificationShown(notificationModel));
        ShowNotification(control, duration);
      });
    }

    private void StoreNotification(NotificationModel notificationModel)
    {
      // Only persistent notification types are written to storage.
      if (notificationModel.IsPersistentNotificationType)
      {
        _storageService.AddNotificationModel(notificationModel);
      }
    }

    /// <summary>
    /// Returns log entries newer than the stored last check, minus entries from ignored devices and
    /// from the machine's own addresses.
    /// </summary>
    private IEnumerable<Interfaces.ILogEntry> GetFilteredLogEntries()
    {
      var lastLogCheck = _storageService.ReadLastLogCheck();
      var logEntries = new List<Interfaces.ILogEntry>();
      // Copies under a lock on the LogEntries object itself, so the snapshot cannot overlap other
      // code holding that lock.
      lock (_dataService.LogEntries)
      {
        var allEntries =
          _dataService.LogEntries.Where(entry => entry.DateTime > lastLogCheck);
        logEntries.AddRange(allEntries);
      }

      var ignoredDevices = _storageService.GetIgnoredDevices();

      // Update ignored devices with IP. May be outdated due to DHCP
      foreach (var ignoredDevice in ignoredDevices)
        ignoredDevice.Ip = _dataService.NetworkDevices.FirstOrDefault(x => x.Mac == ignoredDevice.Mac)?.Ip ?? "-";

      // An entry is dropped if its MAC matches an ignored device or its IP matches that device's
      // refreshed IP. The result is a lazy query, so each enumeration by the Check methods and
      // SaveLastLogCheck runs the filters again, including the storage own-address check.
      return logEntries.Where(
        entry => !ignoredDevices.Any(x => x.Mac.Equals(entry.MacAddress) || x.Ip.Equals(entry.IPAddress))).Where(
        entry => !_storageService.IsLogEntryFromOwnIPAddress(entry));
    }


    private void LogRefreshed(LogRefreshed obj)
    {
      // Set on every log refresh, so each refresh re-runs the log checks once network devices are
      // ready.
      LogsReady = true;
    }

    private void DataRefreshed(DataRefreshed obj)
    {
      // Only the first network refresh changes the flag; later ones do not trigger the log checks
      // again.
      if (obj.DataType == DataType.Network && !NetworkDevicesReady) NetworkDevicesReady = true;
    }

    private void ShowLogNotifications()
    {
      // Needs both flags and a non-null log list; otherwise nothing happens until the next setter
      // call.
      if (NetworkDevicesReady && LogsReady && _dataService.LogEntries != null)
      {
        Task.Run(() =>
        {
          var filteredLogEntries = GetFilteredLogEntries();

          if (!_storageService.GetIgnoredNotification(NotificationType.SuccessfulLogin))
            CheckSuccessfulLogins(filteredLogEntries);

          if (!_storageService.GetIgnoredNotification(NotificationType.FailedLogin))
            CheckFailedLogins(filteredLogEntries);

          if (!_storageService.GetIgnoredNotification(NotificationType.NewDeviceDetected))
            CheckNewDeviceDetected(filteredLogEntries);

          // The check time moves forward even for checks skipped because their type is ignored, so
          // those entries are not reported later either.
          SaveLastLogCheck(filteredLogEntries);
        });
      }
    }

    /// <summary>
    /// Shows one notification carrying the number of successful logins, not one per login;
    /// CheckFailedLogins does the same for failures.
    /// </summary>
    private void CheckSuccessfulLogins(IEnumerable<Interfaces.ILogEntry> entries)
    {
      var successfulLogins = entries.Where(entry => LogTypeHelper.IsSuccessfulLogin(entry.LogType));
      if (successfulLogins.Any())
      {
        var notificationModel = new NotificationModel(NotificationType.SuccessfulLogin);
        ShowNotificationInternal(notificationModel, successfulLogins.Count());
      }
    }

    private void CheckFailedLogins(IEnumerable<Interfaces.ILogEntry> entries)
    {
      var failedLogins = entries.Where(entry => LogTypeHelper.IsFailedLogin(entry.LogType));
      if (failedLogins.Any())
      {
        var notificationModel = new NotificationModel(NotificationType.FailedLogin);
        ShowNotificationInternal(notificationModel, failedLogins.Count());
      }
    }

    /// <summary>
    /// Unlike the login checks, shows one notification per new-device entry, each carrying that
    /// entry's MAC address.
    /// </summary>
    private void CheckNewDeviceDetected(IEnumerable<Interfaces.ILogEntry> entries)
    {
      var newDevices = entries.Where(entry => LogTypeHelper.IsNewWifiDeviceDetectedEvent(entry.LogType));

      foreach (var newDevice in newDevices)
      {
        var notificationModel = new NotificationModel(NotificationType.NewDeviceDetected);
        ShowNotificationInternal(notificationModel, newDevice.MacAddress);
      }
    }

    private void Disconnect(Disconnect obj)
    {
      _notificationManager.ClearAllNotifications();
      UpdateStatusTrayIcon();
    }

    /// <summary>
    /// Example: no device set gives Inactive. A device set with the data service Started gives
    /// Active. A device set with any other service state gives Interrupted.
    /// </summary>
    private void UpdateStatusTrayIcon()
    {
      var isConfigured = _activeFritzBoxService.IsDeviceSet;
      var notificationsOk = _dataService.ServiceState == ServiceState.Started;

      var monitoringStatus = MonitoringStatus.Inactive;
      if (isConfigured) monitoringStatus = notificationsOk ? MonitoringStatus.Active : MonitoringStatus.Interrupted;

      UpdateStatusTrayIcon(monitoringStatus);
    }

    private void SaveLastLogCheck(IEnumerable<Interfaces.ILogEntry> entries)
    {
      // Example: stored check 10:00 and entries at 10:05 and 10:07 give 10:07. With no entries,
      // the current UTC time is used.
      var lastDateTime = entries is null || !entries.Any() ? DateTime.UtcNow : entries.Max(e => e.DateTime);

      // Never moves the stored check time backwards.
      if (_storageService.ReadLastLogCheck() >= lastDateTime) return;

      _storageService.WriteLastLogCheck(lastDateTime);
    }
  }
}
