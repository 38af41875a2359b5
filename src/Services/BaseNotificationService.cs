/*
 * Manages the tray icon and the toast notifications. The constructor resolves the app name from
 * the "AppNameString" translation key and re-raises the NotificationManager's closed events
 * through its own event. ShowNotificationIcon, called from OnStart, loads the three status icons
 * and creates the tray icon; UpdateStatusTrayIcon then swaps icons by MonitoringStatus, and Close
 * disposes the icon. Subclasses supply the context menu and double-click action by overriding
 * CreateContextMenu and DoubleClick. Each shown notification also stores its time in AppSettings
 * and saves the settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Hardcodet.Wpf.TaskbarNotification;

using RouterGuard.Model.Enums;

using AbCommons.Commands;

using AbLanguage;

using AbLog.Commons.Interfaces;

using AbNotification;

using AbNotification.Interface;

using AbNotification.Model;

using AbNotification.NotificationTypes;

namespace RouterGuard.Services
{
    public class BaseNotificationService
    {
        /// <summary>
        /// Used as the notification duration when callers omit one.
        /// </summary>
        private const int _defaultNotificationDuration = 5000;

        protected readonly IAbLog _log;
        protected readonly Language _language;

        protected readonly NotificationManager _notificationManager;
        protected readonly string _appName;
        protected readonly Dictionary<string, string> _translationKeys;
        protected readonly int _notificationDuration;

        private TaskbarIcon? _taskbarIcon;

        private Dictionary<MonitoringStatus, Icon?>? _icons;

        public event Action<NotificationClosedEventArgs>? NotificationClosed;

        public BaseNotificationService(IAbLog log, Language language, NotificationManager notificationManager, Dictionary<string, string> translationKeys)
        {
            _log = log;
            _language = language;
            _translationKeys = translationKeys;
            // Uses the indexer, so it throws KeyNotFoundException if translationKeys lacks
            // "AppNameString".
            _appName = _language.GetTranslation(_translationKeys["AppNameString"]);
            _notificationManager = notificationManager;

            _notificationManager.NotificationClosed += OnNotificationClosed;
        }

        /// <summary>
        /// Passing null for duration sends null on to the manager rather than the default.
        /// messageId and the fixed 2000 are passed through unchanged.
        /// </summary>
        public void ShowNotification(ICustomNotification customControl, int? duration = _defaultNotificationDuration, int messageId = 0)
        {
            _notificationManager.AddNotification(customControl, duration, messageId, 2000);

            // Every call also writes the settings file.
            SaveLastNotificationDateTime();
        }

        public void ClearCurrentNotification()
        {
            _notificationManager.ClearCurrentNotification();
        }

        public virtual void Close()
        {
            CloseNotifyIcon();
        }

        protected virtual void OnStart()
        {
            ShowNotificationIcon();
        }

        protected void OnNotificationClosed(object? sender, NotificationClosedEventArgs e)
        {
            NotificationClosed?.Invoke(e);
        }

        /// <summary>
        /// Must run after InitIcons, because the initial icon is read from _icons; a missing
        /// resource leaves no Inactive key and the lookup throws.
        /// </summary>
        protected void ShowNotificationIcon()
        {
            InitIcons();

            _taskbarIcon = new TaskbarIcon();

            var contextMenu = CreateContextMenu();
            // When the override returns null, the icon keeps its default menu.
            if (contextMenu != null)
            {
                _taskbarIcon.ContextMenu = contextMenu;
            }

            // FindResource throws if no resource of that name exists; a resource of another type
            // becomes null through the as cast.
            _taskbarIcon.TrayToolTip = System.Windows.Application.Current.FindResource("RouterGuardTrayToolTipControl") as System.Windows.Controls.ContentControl;
            _taskbarIcon.ToolTipText = _appName;

            // Routes double-clicks to the virtual DoubleClick, which does nothing unless a
            // subclass overrides it.
            _taskbarIcon.DoubleClickCommand = new RelayCommand(DoubleClick);
            _taskbarIcon.Icon = _icons![MonitoringStatus.Inactive];
            _taskbarIcon.Visibility = System.Windows.Visibility.Visible;
        }

        protected virtual System.Windows.Controls.ContextMenu? CreateContextMenu()
        {
            return null;
        }

        protected virtual void DoubleClick(object? obj)
        {

        }

        /// <summary>
        /// Setting the field to null makes a second call do nothing. Disposal errors are logged at
        /// Info level and swallowed.
        /// </summary>
        protected void CloseNotifyIcon()
        {
            try
            {
                if (_taskbarIcon != null)
                {
                    _taskbarIcon.Visibility = System.Windows.Visibility.Collapsed;
                    _taskbarIcon.Dispose();
                    _taskbarIcon = null;
                }
            }
            catch (Exception ex)
            {
                _log?.Info("Error while disposing taskbar icon", ex);
            }
        }

        /// <summary>
        /// Requires ShowNotificationIcon to have run first; otherwise _taskbarIcon is null and the
        /// call throws. It also throws for a status whose icon was not loaded.
        /// </summary>
        protected void UpdateStatusTrayIcon(MonitoringStatus status)
        {
            _taskbarIcon!.Icon = _icons![status];
        }

        private void InitIcons()
        {
            // Replaces the dictionary on each call, so the icons are reloaded whenever
            // ShowNotificationIcon runs.
            _icons = new Dictionary<MonitoringStatus, Icon?>();

            AddIconFromResourceUri(MonitoringStatus.Inactive, "pack://application:,,,/RouterGuard;component/Resources/Images/icon.ico");
            AddIconFromResourceUri(MonitoringStatus.Active, "pack://application:,,,/RouterGuard;component/Resources/Images/tray_green.ico");
            AddIconFromResourceUri(MonitoringStatus.Interrupted, "pack://application:,,,/RouterGuard;component/Resources/Images/tray_red.ico");
        }

        /// <summary>
        /// Loads the icon at the system small-icon size from a pack URI. When GetResourceStream
        /// returns null, no entry is added for that status.
        /// </summary>
        private void AddIconFromResourceUri(MonitoringStatus key, string uri)
        {
            var streamResourceInfo =
                System.Windows.Application.GetResourceStream(new Uri(uri));

            if (streamResourceInfo != null)
            {
                using var iconStream = streamResourceInfo.Stream;
                _icons!.Add(key, new Icon(iconStream, System.Windows.Forms.SystemInformation.SmallIconSize));
            }
        }

        private void SaveLastNotificationDateTime()
        {
            App.Settings!.LastNotificationShown = DateTime.UtcNow;
            App.Settings?.Save();
        }
    }
}
