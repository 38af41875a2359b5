/*
 * Keeps per-router data (ignored settings, notification types and devices, notification models, IP
 * address usage histories and log-check markers) in one JSON storage object per router, and
 * mirrors the lists in memory. A Connect message creates the storage endpoint, reloads every cache
 * and records the current own IP addresses. After Disconnect, reads yield null or defaults and
 * writes are skipped. Getters answer from the caches unless skipCache forces a file read, and
 * setters write the file first, then the cache. All file access holds one static lock, and each
 * write reads the whole object, replaces one property and writes it back.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using RouterGuard.Interfaces;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Model.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Storage = RouterGuard.Model.Storage.Storage;


namespace RouterGuard.Services;

public class StorageService : IStartable
{
    private readonly IAbLog _log;

    private readonly IMessageHub _messageHub;
    private readonly AppInformation _appInformation;
    private string _routerUdn; // will be used as file name

    /// <summary>
    /// These are in-memory copies of the stored lists, refilled by InitStorage on each Connect and
    /// kept in step by the Set, Add, Update and Reset methods. Settings and notifications are held
    /// here as enum values, while the file holds their lowercase names.
    /// </summary>
    private readonly List<SettingType> _ignoredSettingCache = [];
    private readonly List<NotificationType> _ignoredNotificationCache = [];
    private readonly List<NetworkDevice> _ignoredDevicesCache = [];
    private readonly List<NotificationModel> _notificationModelsCache = [];
    private readonly List<IPHistory> _ipHistoriesCache = [];
    /// <summary>
    /// This is null until a Connect message arrives and again after Disconnect. Every Read and
    /// Write helper checks it, so no file is touched while no router is connected.
    /// </summary>
    private StorageEndpoint<Storage> _storageEndpoint;
    /// <summary>
    /// The lock is static, so every instance shares it. It stops one helper's read-and-write-back
    /// of the storage object from interleaving with another's and losing that change.
    /// </summary>
    private static readonly object _storageLock = new();

    public StorageService(IAbLog log, IMessageHub messageHub, AppInformation appInformation)
    {
        _log = log;
        _messageHub = messageHub;
        _appInformation = appInformation;

        // Subscribing here makes the handlers live as soon as the service is constructed, before
        // Start runs.
        SubscribeToMessages();
    }

    public void Start()
    {
        // This only logs; the caches are loaded on Connect, not here.
        _log?.Info("Storage Service started");
    }

    public void Close()
    {
        // Close reads the histories from the file rather than the cache, ends every history still
        // open at the current time and writes the result back. The cache is left as it was.
        var ipHistories = GetIPHistories(true);
        foreach (var ipHistory in ipHistories.Where(x => x.IsRunning))
        {
            _log.Info("Finalizing IPHistory for IP Address " + ipHistory.IPAddress);
            ipHistory.EndUsage(DateTime.Now);
        }

        WriteIPHistoriesToFile(ipHistories);
    }

    public void CleanIPHistories(IEnumerable<ILogEntry> logEntries)
    {
        // With no log entries, nothing is removed, trimmed or written.
        if (logEntries == null || logEntries.Count() == 0)
        {
            return;
        }

        // This works on a copy of the cache list, but the IPHistory objects are shared, so Clean
        // below changes the cached instances too before the cache is replaced.
        var histories = new List<IPHistory>(_ipHistoriesCache);
        var historyToDelete = new List<string>();
        foreach (var history in histories)
        {
            if (!logEntries.Any(x => x.IPAddress.Equals(history.IPAddress)))
            {
                historyToDelete.Add(history.IPAddress);
            }
        }
        foreach (var ipAddress in historyToDelete)
        {
            var historyToRemove = histories.FirstOrDefault(x => x.IPAddress.Equals(ipAddress));
            histories.Remove(historyToRemove);
        }

        // The earliest log entry's time is passed to Clean for each surviving history.
        var firstLog = logEntries.OrderBy(x => x.DateTime).FirstOrDefault();
        if (firstLog != null)
        {
            foreach (var history in histories)
            {
                history.Clean(firstLog.DateTime);
            }
        }

        // The file is written first, then the cache is replaced with the same list.
        WriteIPHistoriesToFile(histories);
        _ipHistoriesCache.Clear();
        _ipHistoriesCache.AddRange(histories);

    }

    /// <summary>
    /// With skipCache, the lowercase enum name is looked up in the stored strings; for example,
    /// FirewallStealthMode is stored as "firewallstealthmode", and a missing endpoint gives false.
    /// Otherwise the cached enum values answer.
    /// </summary>
    public bool GetIgnoredSetting(SettingType settingType, bool skipCache = false)
    {

        if (skipCache)
        {
            var settingString = settingType.ToString().ToLower();
            var settings = ReadIgnoredSettingsFromFile();
            return settings != null && settings.Contains(settingString);
        }
        return _ignoredSettingCache.Contains(settingType);

    }

    public bool GetIgnoredNotification(NotificationType notificationType, bool skipCache = false)
    {
        if (skipCache)
        {
            var notificationString = notificationType.ToString().ToLower();
            var notifications = ReadIgnoredNotificationsFromFile();
            return notifications != null && notifications.Contains(notificationString);
        }
        return _ignoredNotificationCache.Contains(notificationType);
    }

    public bool GetIgnoredDevice(NetworkDevice device, bool skipCache = false)
    {
        if (skipCache)
        {
            // The read gives null when no router is connected.
            var devices = ReadIgnoredDevicesFromFile();
            return devices != null && devices.Contains(device);
        }
        return _ignoredDevicesCache.Contains(device);
    }

    /// <summary>
    /// This overload matches on the Mac property alone, not on NetworkDevice equality.
    /// </summary>
    public bool GetIgnoredDevice(string macAddress, bool skipCache = false)
    {
        if (skipCache)
        {
            var devices = ReadIgnoredDevicesFromFile();
            return devices != null && devices.Any(x => x.Mac.Equals(macAddress));
        }
        return _ignoredDevicesCache.Any(x => x.Mac.Equals(macAddress));
    }

    /// <summary>
    /// Without skipCache, the cache list itself is returned, not a copy, so a caller that changes
    /// it changes the cache. With skipCache, the result is null while no router is connected.
    /// </summary>
    public List<NetworkDevice> GetIgnoredDevices(bool skipCache = false)
    {
        return skipCache ? ReadIgnoredDevicesFromFile() : _ignoredDevicesCache;
    }

    public List<NotificationModel> GetNotificationModels(bool skipCache = false)
    {
        return skipCache ? ReadNotificationModelsFromFile() : _notificationModelsCache;
    }

    /// <summary>
    /// ReadIPHistoriesFromFile falls back to an empty list, so this getter, unlike the others,
    /// never returns null.
    /// </summary>
    public List<IPHistory> GetIPHistories(bool skipCache = false)
    {
        return skipCache ? ReadIPHistoriesFromFile() : _ipHistoriesCache;
    }

    /// <summary>
    /// The file is updated only while a router is connected, but the cache is updated in every
    /// case. While disconnected, the change therefore lasts only until the next Connect makes
    /// InitStorage reload the caches.
    /// </summary>
    public void SetIgnoredSetting(SettingType type, bool ignore)
    {
        //Store in file to be persistent
        var settingString = type.ToString().ToLower();
        var settings = ReadIgnoredSettingsFromFile();
        if (settings != null)
        {
            if (ignore)
            {
                // Stored once only, since Remove takes out only one copy.
                if (!settings.Contains(settingString))
                {
                    settings.Add(settingString);
                }
            }
            else
            {
                settings.Remove(settingString);
            }
            WriteIgnoredSettingsToFile(settings);
        }

        //Also update cache
        if (ignore)
        {
            if (!_ignoredSettingCache.Contains(type))
            {
                _ignoredSettingCache.Add(type);
            }
        }
        else
        {
            if (_ignoredSettingCache.Contains(type))
            {
                _ignoredSettingCache.Remove(type);
            }
        }
    }

    /// <summary>
    /// This follows the same file-then-cache steps as SetIgnoredSetting, with notification types
    /// stored as lowercase names. It is also reached through the IgnoreNotification message.
    /// </summary>
    public void SetIgnoredNotification(NotificationType type, bool ignore)
    {
        //Store in file to be persistent
        var notificationString = type.ToString().ToLower();
        var notifications = ReadIgnoredNotificationsFromFile();
        if (notifications != null)
        {
            if (ignore)
            {
                if (!notifications.Contains(notificationString))
                {
                    notifications.Add(notificationString);
                }
            }
            else
            {
                notifications.Remove(notificationString);
            }
            WriteIgnoredNotificationsToFile(notifications);
        }

        //Also update cache
        if (ignore)
        {
            if (!_ignoredNotificationCache.Contains(type))
            {
                _ignoredNotificationCache.Add(type);
            }
        }
        else
        {
            if (_ignoredNotificationCache.Contains(type))
            {
                _ignoredNotificationCache.Remove(type);
            }
        }
    }

    /// <summary>
    /// This follows the same steps again, but stores device objects as they are. It is also reached
    /// through the IgnoreDevice message.
    /// </summary>
    public void SetIgnoredDevice(NetworkDevice device, bool ignore)
    {
        //Store in file to be persistent
        var devices = ReadIgnoredDevicesFromFile();
        if (devices != null)
        {
            if (ignore)
            {
                // Duplicates are kept out the same way as for settings. Both depend on
                // NetworkDevice equality.
                if (!devices.Contains(device))
                {
                    devices.Add(device);
                }
            }
            else
            {
                devices.Remove(device);
            }
            WriteIgnoredDevicesToFile(devices);
        }

        //Also update cache
        if (ignore)
        {
            if (!_ignoredDevicesCache.Contains(device))
            {
                _ignoredDevicesCache.Add(device);
            }
        }
        else
        {
            if (_ignoredDevicesCache.Contains(device))
            {
                _ignoredDevicesCache.Remove(device);
            }
        }
    }

    /// <summary>
    /// The model is appended to the file list, and to the cache unless the cache's Contains already
    /// finds it.
    /// </summary>
    public void AddNotificationModel(NotificationModel model)
    {
        //Store in file to be persistent
        var notificationModels = GetNotificationModels(true);
        if (notificationModels != null)
        {
            notificationModels.Add(model);
            WriteNotificationModelsToFile(notificationModels);
        }

        //Also update cache
        if (!_notificationModelsCache.Contains(model))
        {
            _notificationModelsCache.Add(model);

        }
    }

    public void UpdateNotificationModel(NotificationModel model)
    {
        //Store in file to be persistent
        var notificationModels = GetNotificationModels(true);
        if (notificationModels != null)
        {
            // Entries are matched by Guid, not by reference. The stored entry is removed and the
            // new one appended, so the updated model moves to the end of the list.
            var notificationModel =
                notificationModels.FirstOrDefault(x => x.Guid == model.Guid);
            if (notificationModel != null)
            {
                notificationModels.Remove(notificationModel);
                notificationModels.Add(model);
            }
            WriteNotificationModelsToFile(notificationModels);

            //Also update cache
            _notificationModelsCache.Remove(notificationModel);
            _notificationModelsCache.Add(model);
        }
    }

    public void RemoveNotificationModel(NotificationModel model)
    {
        //Store in file to be persistent
        var notificationModels = GetNotificationModels(true);
        if (notificationModels != null)
        {
            notificationModels.Remove(model);
            WriteNotificationModelsToFile(notificationModels);
        }

        //Also update cache
        if (_notificationModelsCache.Contains(model))
        {
            _notificationModelsCache.Remove(model);
        }
    }



    /// <summary>
    /// Each Reset method clears its cache and writes an empty list; with no endpoint, only the
    /// cache is cleared.
    /// </summary>
    public void ResetIgnoredSettings()
    {
        _ignoredSettingCache.Clear();
        WriteIgnoredSettingsToFile([]);
        _log?.Info("Ignored settings reseted");
    }

    public void ResetIgnoredNotifications()
    {
        _ignoredNotificationCache.Clear();
        WriteIgnoredNotificationsToFile([]);
        _log?.Info("Ignored notifications reseted");
    }

    public void ResetNotificationModels()
    {
        _notificationModelsCache.Clear();
        WriteNotificationModelsToFile([]);
        _log?.Info("Notifications models reseted");
    }

    public void ResetIPHistory()
    {
        _ipHistoriesCache.Clear();
        WriteIPHistoriesToFile([]);
        _log?.Info("IP History reseted");
    }

    /// <summary>
    /// This answers whether the entry's IP address was one of the tracked own addresses at the
    /// entry's time. A span with no EndDate is still open and covers any time from its start on.
    /// For example, a span from 10:00 to 12:00 matches an entry at 11:00 but not one at 13:00.
    /// </summary>
    public bool IsLogEntryFromOwnIPAddress(ILogEntry entry)
    {
        // An entry without an IP address never counts as own.
        if (string.IsNullOrWhiteSpace(entry.IPAddress))
        {
            return false;
        }

        var ipHistory = _ipHistoriesCache.FirstOrDefault(x => x.IPAddress.Equals(entry.IPAddress));
        if (ipHistory == null)
        {
            return false;
        }

        return ipHistory.TimeSpans.Any(x =>
        {
            if (x.StartDate <= entry.DateTime
                && (x.EndDate == null || x.EndDate >= entry.DateTime))
            {
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Only FirewallStealthMode is recommended as true; every other setting type gives false.
    /// </summary>
    public bool GetDefaultBoolRecommendation(SettingType settingType)
    {
        var currentValue = false;
        switch (settingType)
        {
            case SettingType.FirewallStealthMode:
                currentValue = true;
                break;
            default:
                break;
        }

        return currentValue;
    }
    /// <summary>
    /// FirmwareAutoUpdateMode gives 1 and WifiEncryption gives 6; every other type gives -1.
    /// </summary>
    public int GetDefaultIntRecommendation(SettingType settingType)
    {
        var currentValue = -1;
        switch (settingType)
        {
            case SettingType.FirmwareAutoUpdateMode:
                currentValue = 1;
                break;
            case SettingType.WifiEncryption:
                currentValue = 6;
                break;
            default:
                break;
        }

        return currentValue;
    }

    private void SubscribeToMessages()
    {
        _messageHub.Subscribe<IgnoreDevice>(IgnoreDevice);
        _messageHub.Subscribe<IgnoreNotification>(IgnoreNotification);
        _messageHub.Subscribe<NotificationRead>(NotificationRead);
        _messageHub.Subscribe<Disconnect>(Disconnect);
        // Connect is the only message that creates the storage endpoint and loads the caches.
        _messageHub.Subscribe<Connect>(InitFritzBoxStorage);
        _messageHub.Subscribe<UpdateIPHistory>(UpdateIPHistory);

    }

    /// <summary>
    /// This runs on every Connect. It points the endpoint at the router's UDN plus ".json" in the
    /// application's local app-data folder and reloads the caches. It then records the router's
    /// current own IP addresses as started now, with no old addresses to end.
    /// </summary>
    private void InitFritzBoxStorage(Connect obj)
    {
        try
        {
            _routerUdn = obj.UDN;
            _storageEndpoint = new StorageEndpoint<Storage>(_log,
                ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation), _routerUdn + ".json");

            InitStorage();
            UpdateIPHistory(new(new List<IPAddress>(), obj.OwnIpsInSubnet, DateTime.Now));

            _log?.Info("Storage Service initialized: " + _routerUdn);
        }
        catch (Exception ex)
        {
            // Any exception from these steps is logged and not rethrown.
            _log?.Error("Error while initializing Storage Service", ex);
        }
        finally
        {
            // This is published even after a failure, so subscribers waiting for storage get the
            // signal either way.
            _messageHub.Publish(new StorageReady());
        }
    }

    private void IgnoreDevice(IgnoreDevice obj)
    {
        SetIgnoredDevice(obj.NetworkDevice, obj.Ignore);
    }

    private void IgnoreNotification(IgnoreNotification obj)
    {
        SetIgnoredNotification(obj.NotificationType, obj.Ignore);
    }

    private void NotificationRead(NotificationRead obj)
    {
        UpdateNotificationModel(obj.NotificationModel);
    }

    private void Disconnect(Disconnect obj)
    {
        // ResetNotificationModels runs while the endpoint still exists, so the empty list reaches
        // the file; after the endpoint is dropped, that write would be skipped. The other caches
        // stay filled until the next Connect.
        ResetNotificationModels();
        _storageEndpoint = null;
    }

    /// <summary>
    /// The caches are cleared first, so they hold only the entries of the router just connected.
    /// </summary>
    private void InitStorage()
    {
        _ignoredSettingCache.Clear();
        _ignoredNotificationCache.Clear();
        _ignoredDevicesCache.Clear();
        _notificationModelsCache.Clear();
        _ipHistoriesCache.Clear();

        // Stored names that match no SettingType value add nothing to the cache but stay in the
        // file.
        var settings = ReadIgnoredSettingsFromFile();
        foreach (var setting in settings)
        {
            foreach (SettingType type in Enum.GetValues(typeof(SettingType)))
            {
                if (type.ToString().Equals(setting, StringComparison.OrdinalIgnoreCase))
                {
                    _ignoredSettingCache.Add(type);
                }
            }
        }

        var notifications = ReadIgnoredNotificationsFromFile();
        foreach (var notification in notifications)
        {
            foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
            {
                if (type.ToString().Equals(notification, StringComparison.OrdinalIgnoreCase))
                {
                    _ignoredNotificationCache.Add(type);
                }
            }
        }

        // Devices are copied into the cache as read, with no name mapping.
        var devices = ReadIgnoredDevicesFromFile();
        foreach (var device in devices)
        {
            _ignoredDevicesCache.Add(device);
        }

        var notificationModels = GetNotificationModels(true);
        foreach (var model in notificationModels)
        {
            _notificationModelsCache.Add(model);
        }

        InitAndCheckForRunningIPHistories();
    }

    /// <summary>
    /// Like each Read helper, this returns null when no router is connected or the storage read
    /// yields nothing.
    /// </summary>
    private List<string> ReadIgnoredSettingsFromFile()
    {
        lock (_storageLock)
        {
            return _storageEndpoint?.Read()?.IgnoredSettings;
        }
    }

    /// <summary>
    /// The whole storage object is read, one property is swapped and everything is written back, so
    /// the other stored properties keep their values. Every Write helper below does the same.
    /// </summary>
    private void WriteIgnoredSettingsToFile(List<string> entries)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.IgnoredSettings = entries;
            _storageEndpoint?.Write(tmp);
        }
    }

    private List<string> ReadIgnoredNotificationsFromFile()
    {
        lock (_storageLock)
        {
            return _storageEndpoint?.Read()?.IgnoredNotifications;
        }
    }

    private void WriteIgnoredNotificationsToFile(List<string> entries)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.IgnoredNotifications = entries;
            _storageEndpoint?.Write(tmp);
        }
    }

    private List<NetworkDevice> ReadIgnoredDevicesFromFile()
    {
        lock (_storageLock)
        {
            return _storageEndpoint?.Read()?.IgnoredDevices;
        }
    }

    private void WriteIgnoredDevicesToFile(List<NetworkDevice> entries)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.IgnoredDevices = entries;
            _storageEndpoint?.Write(tmp);
        }
    }

    private List<NotificationModel> ReadNotificationModelsFromFile()
    {
        lock (_storageLock)
        {
            return _storageEndpoint?.Read()?.NotificationModels;
        }
    }

    private void WriteNotificationModelsToFile(List<NotificationModel> notificationModels)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.NotificationModels = notificationModels;
            _storageEndpoint?.Write(tmp);
        }
    }

    internal bool ReadShowExtendedWifiLoggingDisabledWarning()
    {
        lock (_storageLock)
        {
            // This defaults to true when nothing is stored or no router is connected.
            return _storageEndpoint?.Read()?.ShowExtendedWifiLoggingDisabledWarning ?? true;
        }
    }

    internal void WriteShowExtendedWifiLoggingDisabledWarning(bool showExtendedWifiLoggingDisabledWarning)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.ShowExtendedWifiLoggingDisabledWarning = showExtendedWifiLoggingDisabledWarning;
            _storageEndpoint?.Write(tmp);
        }
    }

    internal DateTime ReadLastLogCheck()
    {
        lock (_storageLock)
        {
            // This gives DateTime.MinValue when unavailable, which is earlier than any real log
            // time.
            return _storageEndpoint?.Read()?.LastLogCheck ?? DateTime.MinValue;
        }
    }

    internal void WriteLastLogCheck(DateTime lastLogCheck)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.LastLogCheck = lastLogCheck;
            _storageEndpoint?.Write(tmp);
        }
    }

    internal DateTime ReadLastLogEntrySeen()
    {
        lock (_storageLock)
        {
            // This falls back first to the app-wide settings value, then to DateTime.MinValue.
            return _storageEndpoint?.Read()?.LastLogEntrySeen ?? App.Settings?.LastLogEntrySeen ?? DateTime.MinValue;
        }
    }

    internal void WriteLastLogEntrySeen(DateTime lastSeen)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.LastLogEntrySeen = lastSeen;
            _storageEndpoint?.Write(tmp);
        }
    }

    /// <summary>
    /// Old addresses have their usage ended, and new ones started, at the message's time, matched
    /// on the address text; a new address with no history gets a fresh IPHistory. For example,
    /// moving from .5 to .7 ends the .5 history and starts or creates the .7 one. The method works
    /// on the file's list, then replaces the cache with it.
    /// </summary>
    private void UpdateIPHistory(UpdateIPHistory obj)
    {
        _log.Debug("Updating IP History");
        var ipHistories = GetIPHistories(true);
        foreach (var ip in obj.Old)
        {
            var ipHistory = ipHistories.FirstOrDefault(x => x.IPAddress.Equals(ip.ToString()));
            ipHistory?.EndUsage(obj.DateTime);
        }
        foreach (var ip in obj.New)
        {
            var ipHistory = ipHistories.FirstOrDefault(x => x.IPAddress.Equals(ip.ToString()));
            if (ipHistory != null)
            {
                ipHistory.StartUsage(obj.DateTime);
            }
            else
            {
                ipHistories.Add(new IPHistory(ip, obj.DateTime));
            }
        }
        WriteIPHistoriesToFile(ipHistories);
        _ipHistoriesCache.Clear();
        _ipHistoriesCache.AddRange(ipHistories);
    }

    private void InitAndCheckForRunningIPHistories()
    {
        // Histories still marked running when storage loads are closed at the current time, logged
        // as a warning and written back.
        var ipHistories = GetIPHistories(true);
        foreach (var ipHistory in ipHistories.Where(x => x.IsRunning))
        {
            _log.Warn("IPHistory for IP Address " + ipHistory.IPAddress + " was still running and had to be stopped.");
            ipHistory.EndUsage(DateTime.Now);
        }
        WriteIPHistoriesToFile(ipHistories);
        // The cache is added to, not cleared, here. InitStorage has emptied it before.
        _ipHistoriesCache.AddRange(ipHistories);
    }

    private List<IPHistory> ReadIPHistoriesFromFile()
    {
        lock (_storageLock)
        {
            // An empty list stands in for a missing endpoint or missing data.
            return _storageEndpoint?.Read()?.IPHistories ?? [];
        }
    }

    private void WriteIPHistoriesToFile(List<IPHistory> entries)
    {
        lock (_storageLock)
        {
            if (_storageEndpoint == null)
            {
                return;
            }

            var tmp = _storageEndpoint?.Read();
            tmp.IPHistories = entries;
            _storageEndpoint?.Write(tmp);
        }
    }
}
