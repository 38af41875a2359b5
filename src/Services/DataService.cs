/*
 * Keeps the app's view of the active router current and carries out changes on it. On
 * StartRefreshingFritzBoxData it logs in for a session id, fires a round of parallel data calls
 * (web-page JSON, log retrieval and SOAP client calls), and starts a timer that repeats the round.
 * Each call is recorded in a shared queue of pending call types; only the last pending call of a
 * type applies its response, and a continuation publishes refresh messages before dequeuing it.
 * Log, wifi-device, net-device and wifi-configuration results each set a flag, and the merged
 * NetworkDevices list is built only once all four are in. Write actions (wifi key, toggling,
 * renaming, call barring edits, clearing calls) each queue a follow-up data call so the lists
 * follow the router.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using AbCommons;
using AbCommons.Helper;
using AbDefault;
using AbLog;
using AbLog.Commons.Enumerations;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using PS.FritzBox.API;
using PS.FritzBox.API.FritzBox;
using PS.FritzBox.API.LANDevice;
using PS.FritzBox.API.SOAP;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.HTTP;
using RouterGuard.Model.HTTP.Data;
using RouterGuard.Model.HTTP.Responses;
using RouterGuard.Model.Messages;
using RouterGuard.Model.Settings;
using DialogType = RouterGuard.Model.Enums.DialogType;

namespace RouterGuard.Services
{
    /// <summary>
    /// Registered as an Autofac IStartable, so the container calls Start once it is built. Message
    /// subscriptions are made in the constructor and can fire before that. Public lists are
    /// replaced or cleared from thread-pool tasks.
    /// </summary>
    public class DataService : IStartable
    {
        private readonly IAbLog _log;
        /// <summary>
        /// Separate logger writing to LogTypes.log in the app's local data folder; it is only
        /// handed to ProcessLogResponse, which keeps that output apart from _log.
        /// </summary>
        private readonly IAbLog _logTypesLog;
        private readonly CallResponseStorageService _callStorageService;
        private readonly IMessageHub _messageHub;
        /// <summary>
        /// Supplies the router's location, UDN, IP and session id for every call made here.
        /// </summary>
        private readonly ActiveFritzBoxService _activeFritzBoxService;
        private readonly AppSettings _appSettings;
        /// <summary>
        /// RestoreCredentials, keyed by the router's UDN, supplies the login for each SOAP client
        /// and for the session request.
        /// </summary>
        private readonly ICredentialStorageService _credentialStorageService;
        private readonly StorageService _storageService;

        /// <summary>
        /// Recreated on every StartRefreshing and cancelled on StopRefreshing; the timer handler
        /// and the session refresh check it so a stopped service publishes nothing. It is null
        /// until the first start.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Serializes UpdateSessionIdAndRefreshData, so a timer tick and a manual refresh never
        /// request session ids at the same time.
        /// </summary>
        private readonly object _syncLock = new object();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread and repeats by default, which drives
        /// the periodic refresh.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();
        /// <summary>
        /// Wifi devices from the last WSet response, matched against net devices by MAC or IPv4;
        /// guarded by _knownNetDevicesLock.
        /// </summary>
        private readonly List<KnownWifiDevice> _knownWifiDevices = new List<KnownWifiDevice>();
        /// <summary>
        /// Active and passive hosts from the last NetDev response, the base list for
        /// NetworkDevices; guarded by _knownNetDevicesLock.
        /// </summary>
        private readonly List<KnownNetDevice> _knownNetDevices = new List<KnownNetDevice>();
        /// <summary>
        /// Multiset of call types that were started but have not finished. A type appears once per
        /// pending call, and IsLastQueuedCall and the completion checks in CallData count
        /// occurrences here. Guarded by _dataCallTypeQueueLock.
        /// </summary>
        private readonly List<DataCallType> _dataCallTypeQueue = new List<DataCallType>();

        /// <summary>
        /// Raw results of the three WLAN configuration queries, keyed by call type.
        /// ResetWifiConfigurationData must have added all three keys before any indexer use, or
        /// KeyNotFoundException is thrown.
        /// </summary>
        private readonly Dictionary<DataCallType, WifiConfigurationRawData> _wifiConfigurationRawDatas = new Dictionary<DataCallType, WifiConfigurationRawData>();

        private ServiceState _serviceState;

        private readonly object _knownNetDevicesLock = new object();
        /// <summary>
        /// One shared cryptographic generator for all instances, used only by NewPassphrase.
        /// </summary>
        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        /// <summary>
        /// Keeps two WLAN queries that finish together from building the wifi models at the same
        /// time.
        /// </summary>
        private readonly object _refreshWifiConfigurationLock = new object();
        private readonly object _dataCallTypeQueueLock = new object();

        /// <summary>
        /// The four collected flags gate RefreshNetworkDevices. Each producer sets its flag and
        /// calls it, and the merge runs only when all four are true. It then clears them all, so
        /// the next merge waits for a new result from every source.
        /// </summary>
        private bool _logsCollected;
        private bool _wifiDataCollected;
        private bool _wifiDevicesCollected;
        private bool _netDevicesCollected;
        /// <summary>
        /// Limits the extended wifi logging dialog to once per refresh session; StopRefreshing
        /// resets it.
        /// </summary>
        private bool _extendedWifiLoggingDialogShown;

        public ServiceState ServiceState
        {
            get => _serviceState;
            // Every assignment logs and publishes DataServiceStateChanged, even when the value
            // does not change, as Start does with Stopped.
            private set
            {
                _serviceState = value;
                _log?.Info($"DataService state set to {value}");
                _messageHub.Publish(new DataServiceStateChanged(value));
            }
        }

        /// <summary>
        /// RefreshLog replaces this list wholesale rather than editing it, so a reference held
        /// elsewhere keeps the old entries.
        /// </summary>
        public List<ILogEntry> LogEntries { get; private set; } = new List<ILogEntry>();

        /// <summary>
        /// CreateSettingModels fills this on each start and StopRefreshing clears it;
        /// TriggerSettingsRefresh walks it and each setting's Children.
        /// </summary>
        public List<ISetting> Settings { get; private set; } = new List<ISetting>();

        /// <summary>
        /// Holds one model per DeviceConnectionType. RefreshWifiModel creates each one on first
        /// refresh, and ResetWifiConfigurationData clears them.
        /// </summary>
        public List<WifiModel> WifiModels { get; private set; } = new List<WifiModel>();

        /// <summary>
        /// RefreshNetworkDevices rebuilds this as a new list. StopRefreshing does not clear it, so
        /// the last list stays visible after a stop.
        /// </summary>
        public List<NetworkDevice> NetworkDevices { get; private set; } = new List<NetworkDevice>();

        /// <summary>
        /// Replaced when the fetched call list has entries, and cleared in place when it is empty.
        /// </summary>
        public List<Call> Calls { get; private set; } = new List<Call>();

        /// <summary>
        /// Replaced when the fetched barring list has phonebooks, and cleared in place when it has
        /// none.
        /// </summary>
        public List<PhoneBook> BarringPhoneBooks { get; private set; } = new List<PhoneBook>();

        /// <summary>
        /// Set in the background by InitRenamingNetworkDevicesFeature and reset to false by
        /// StopRefreshing.
        /// </summary>
        public bool IsRenamingSupported { get; private set; }

        /// <summary>
        /// Supplies the length bounds and allowed characters that IsFriendlyNameValid checks; null
        /// until host info arrives and after a stop.
        /// </summary>
        public HostInfo RenamingHostInfo { get; private set; }

        /// <summary>
        /// Holds the previous poll's answer, so RefreshUpdateAvailableInfo notifies only on a
        /// change to true.
        /// </summary>
        public bool IsFirmwareUpdateAvailable { get; private set; }

        /// <summary>
        /// Stores the dependencies, opens the LogTypes logger and subscribes to hub messages; no
        /// network access happens here.
        /// </summary>
        public DataService(IAbLog log, IMessageHub messageHub, ActiveFritzBoxService activeFritzBoxService,
            AppSettings appSettings, ICredentialStorageService credentialStorageService, StorageService storageService,
            CallResponseStorageService callResponseStorageService)
        {
            _log = log;
            _messageHub = messageHub;
            _activeFritzBoxService = activeFritzBoxService;
            _appSettings = appSettings;
            _credentialStorageService = credentialStorageService;
            _storageService = storageService;
            _logTypesLog = new AbLog.Log(AbstractApplication.AppInformation, AbCoreInfo.VersionFormatted,
                AbLogLevel.All,
                Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation),
                    "LogTypes.log"), 50, 1, 1, "LogTypesLogger", false, false);
            _callStorageService = callResponseStorageService;
            // Subscribing here means a StartRefreshingFritzBoxData message can be handled before
            // Start runs.
            SubscribeToMessages();
        }

        public void Start()
        {
            // Sets the state through the property so that Stopped is published; StartRefreshing
            // only proceeds from Stopped.
            ServiceState = ServiceState.Stopped;

            _log?.Debug("DataService started");
        }

        public void Close()
        {
            // Hands the current log entries to the storage service; after StopRefreshing this list
            // is empty.
            _storageService.CleanIPHistories(LogEntries);
        }

        /// <summary>
        /// Writes a new passphrase for one band and confirms it by reading the keys back. Returns
        /// false when credentials cannot be restored or the read-back differs. Client exceptions
        /// are not caught and reach the caller.
        /// </summary>
        public async Task<bool> SetWifiKeyAsync(DeviceConnectionType deviceConnectionType, string passphrase)
        {
            if (_credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                    out var password))
            {
                var config = new SecurityKeyConfig();
                config.KeyPassphrase = passphrase;
                // The pre-shared key gets a fresh random value on each call, while the caller's
                // text becomes the passphrase.
                config.PreSharedKey = NewPassphrase();


                // The band picks the client. 2.4 GHz uses the first configuration client and 5 GHz
                // the second. The guest network uses the third if its query succeeded, else the
                // second, matching the layout chosen in RefreshWifiConfiguration.
                switch (deviceConnectionType)
                {
                    case DeviceConnectionType.Wifi24:
                        var client24 = new WLANConfigurationClient(_activeFritzBoxService.Location.ToString(),
                            Constants.DefaultTimeout, username, password);
                        await client24.SetSecurityKeysAsync(config);
                        return await CheckIfPassphraseHasBeenSet(client24, passphrase);
                    case DeviceConnectionType.Wifi5:
                        var client5 = new WLANConfigurationClient2(_activeFritzBoxService.Location.ToString(),
                            Constants.DefaultTimeout, username, password);
                        await client5.SetSecurityKeysAsync(config);
                        return await CheckIfPassphraseHasBeenSet(client5, passphrase);
                    case DeviceConnectionType.GuestWifi:
                        WLANConfigurationClient wifiClient;

                        // Indexing requires ResetWifiConfigurationData to have run; before the
                        // first StartRefreshing the key is missing and this throws.
                        if (_wifiConfigurationRawDatas[DataCallType.WLANConfigurationClient3]
                            .CollectionSuccessful)
                        {
                            wifiClient = new WLANConfigurationClient3(_activeFritzBoxService.Location.ToString(),
                                Constants.DefaultTimeout, username, password);
                        }
                        else
                        {
                            wifiClient = new WLANConfigurationClient2(_activeFritzBoxService.Location.ToString(),
                                Constants.DefaultTimeout, username, password);
                        }

                        await wifiClient.SetSecurityKeysAsync(config);
                        return await CheckIfPassphraseHasBeenSet(wifiClient, passphrase);
                    default:
                        // Reached only after credentials were restored; when they are missing, an
                        // unsupported type returns false instead of throwing.
                        throw new NotSupportedException(
                            $"Unsupported DeviceConnectionType provided ({deviceConnectionType})");
                }
            }

            _log?.Error("Error while retrieving credentials for " + _activeFritzBoxService.UDN);
            return false;
        }

        /// <summary>
        /// Renames a host by MAC on the router. Returns false for blank input, missing credentials
        /// or a name that fails IsFriendlyNameValid. Returns true once the SOAP call completes, and
        /// exceptions from that call propagate.
        /// </summary>
        public async Task<bool> SetFriendlyNameByMacAsync(string mac, string newName)
        {
            if (string.IsNullOrWhiteSpace(mac) || string.IsNullOrWhiteSpace(newName))
            {
                _log?.Error("Missing parameters for setting friendly name");
                return false;
            }

            if (_credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                    out var password))
            {
                var client = new HostsClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout, username,
                    password);

                // RenamingHostInfo must already be set. It is filled asynchronously after
                // StartRefreshing and is null after a stop, and in that case this check throws.
                if (IsFriendlyNameValid(newName))
                {
                    await client.SetFriendlyNameAsync(mac, newName);
                    return true;
                }

                return false;
            }

            _log?.Error("Error while retrieving credentials for " + _activeFritzBoxService.UDN);
            return false;
        }

        /// <summary>
        /// The enable request runs unawaited, and its continuation logs any failure. It then always
        /// queues a refresh of the same band, so the shown state follows the router whether or not
        /// the toggle worked.
        /// </summary>
        public void ToggleWifi(DeviceConnectionType deviceConnectionType, bool trigger)
        {
            if (_credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                    out var password))
            {
                switch (deviceConnectionType)
                {
                    case DeviceConnectionType.Wifi24:
                        new WLANConfigurationClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout,
                                username, password)
                            .SetEnableAsync(trigger).ContinueWith(task =>
                            {
                                if (task.IsFaulted)
                                {
                                    _log?.Error($"Error while toggling {deviceConnectionType}", task.Exception);
                                }

                                CallData(ClientDataCall.Wifi24GHzClientCall);
                            });
                        break;
                    case DeviceConnectionType.Wifi5:
                        new WLANConfigurationClient2(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout,
                                username, password)
                            .SetEnableAsync(trigger).ContinueWith(task =>
                            {
                                if (task.IsFaulted)
                                {
                                    _log?.Error($"Error while toggling {deviceConnectionType}", task.Exception);
                                }

                                CallData(ClientDataCall.Wifi5GHzClientCall);
                            });
                        break;
                    case DeviceConnectionType.GuestWifi:
                        WLANConfigurationClient wifiClient;

                        if (_wifiConfigurationRawDatas[DataCallType.WLANConfigurationClient3]
                            .CollectionSuccessful)
                        {
                            wifiClient = new WLANConfigurationClient3(_activeFritzBoxService.Location.ToString(),
                                Constants.DefaultTimeout, username, password);
                        }
                        else
                        {
                            wifiClient = new WLANConfigurationClient2(_activeFritzBoxService.Location.ToString(),
                                Constants.DefaultTimeout, username, password);
                        }

                        wifiClient.SetEnableAsync(trigger)
                            .ContinueWith(task =>
                            {
                                if (task.IsFaulted)
                                {
                                    _log?.Error($"Error while toggling {deviceConnectionType}", task.Exception);
                                }

                                // The guest client choice is read again here, since the raw data
                                // may have been refreshed while the request was running.
                                if (_wifiConfigurationRawDatas[DataCallType.WLANConfigurationClient3]
                                    .CollectionSuccessful)
                                {
                                    CallData(ClientDataCall.GuestWifiFritzBoxesWith5GhzClientCall);
                                }
                                else
                                {
                                    CallData(ClientDataCall.GuestWifiFritzBoxesWithout5GhzClientCall);
                                }
                            });

                        break;
                    default:
                        throw new NotSupportedException(
                            $"Unsupported DeviceConnectionType provided ({deviceConnectionType})");
                }
            }
            else
            {
                _log?.Error("Error while retrieving credentials for " + _activeFritzBoxService.UDN);
            }
        }

        /// <summary>
        /// Converts the older NetDev layout, where each device has plain Ipv4 and Ipv6 values, into
        /// NetDevResponse by wrapping each value in IpData. Data, Passive and Active must be
        /// non-null, because Select on a null sequence throws ArgumentNullException;
        /// RefreshNetDevices then catches and logs that.
        /// </summary>
        private static NetDevResponse MapToNetResponse(NetDevResponseOLD oldResponse)
        {
            NetDevResponse newResponse = new NetDevResponse();
            newResponse.Hide = oldResponse.Hide;
            newResponse.PID = oldResponse.PID;
            newResponse.SID = oldResponse.SID;
            newResponse.Time = oldResponse.Time;
            newResponse.Data = new NetDevData();
            newResponse.Data.Initial = oldResponse.Data.Initial;
            newResponse.Data.IpClient = oldResponse.Data.IpClient;
            newResponse.Data.IsRepeater = oldResponse.Data.IsRepeater;
            newResponse.Data.TitleDeviceDel = oldResponse.Data.TitleDeviceDel;
            newResponse.Data.FboxOther = oldResponse.Data.FboxOther;
            newResponse.Data.Fbox = oldResponse.Data.Fbox;
            newResponse.Data.BackToPage = oldResponse.Data.BackToPage;
            newResponse.Data.IsPowerLine = oldResponse.Data.IsPowerLine;
            newResponse.Data.TitleDeviceAdd = oldResponse.Data.TitleDeviceAdd;
            newResponse.Data.FBoxTitle = oldResponse.Data.FBoxTitle;
            newResponse.Data.NexusClient = oldResponse.Data.NexusClient;
            // Passive devices get AddrType labels and active ones are mapped without them.
            // RefreshNetDevices later overwrites the IsActive copied here.
            newResponse.Data.Passive = oldResponse
                .Data
                .Passive
                .Select(device =>
                {
                    return new KnownNetDevice()
                    {
                        IsActive = device.IsActive,
                        Mac = device.Mac,
                        Type = device.Type,
                        Name = device.Name,
                        Ipv4 = new IpData()
                        {
                            Ip = device.Ipv4,
                            AddrType = "IPv4"
                        },
                        Ipv6 = new IpData()
                        {
                            Ip = device.Ipv6,
                            AddrType = "IPv6"
                        }
                    };
                })
                .ToArray();
            newResponse.Data.Active = oldResponse
                .Data
                .Active
                .Select(device =>
                {
                    return new KnownNetDevice()
                    {
                        IsActive = device.IsActive,
                        Mac = device.Mac,
                        Type = device.Type,
                        Name = device.Name,
                        Ipv4 = new IpData()
                        {
                            Ip = device.Ipv4
                        },
                        Ipv6 = new IpData()
                        {
                            Ip = device.Ipv6
                        }
                    };
                })
                .ToArray();
            return newResponse;
        }

        /// <summary>
        /// Reads the keys back from the same client and compares passphrases with ordinal string
        /// equality; a mismatch is logged at info level and returns false.
        /// </summary>
        private async Task<bool> CheckIfPassphraseHasBeenSet(WLANConfigurationClient client, string passphrase)
        {
            var securityKeys = await client.GetSecurityKeysAsync();
            bool result = securityKeys.KeyPassphrase == passphrase;

            if (result == false)
            {
                _log?.Info("Passphrases were not equal");
            }

            return result;
        }

        /// <summary>
        /// Returns the host info used for renaming, or null when credentials are missing or the
        /// call throws. Errors are logged and never rethrown.
        /// </summary>
        private async Task<HostInfo> GetHostInfoAsync()
        {
            try
            {
                if (_credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                        out var password))
                {
                    var client = new HostsClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout, username,
                        password);
                    return await client.GetInfoAsync();
                }
                else
                {
                    _log.Info("Could not retrieve host info as credentials could not be obtained");
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while retrieving host info object", e);
            }

            return null;
        }

        /// <summary>
        /// Accepts a name whose length lies within RenamingHostInfo's inclusive min and max and
        /// whose every character is in HostnameAllowedChars. With min 2 and max 5, 'ab' and 'abcde'
        /// pass the length test, while 'a' and 'abcdef' fail.
        /// </summary>
        private bool IsFriendlyNameValid(string name)
        {
            if (name.Length > RenamingHostInfo.FriendlynameMaxChars ||
                name.Length < RenamingHostInfo.FriendlynameMinChars)
            {
                return false;
            }

            return name.All(x => RenamingHostInfo.HostnameAllowedChars.Contains(x));
        }

        /// <summary>
        /// Builds a 64-character string from a 22-character alphabet using rejection sampling. 256
        /// % 22 is 14, so bytes 242 to 255 are drawn again and only 0 to 241 are kept. Since 242 is
        /// 11 × 22, each character is equally likely. A byte of 200 gives 200 % 22 = 2, the
        /// character '2'.
        /// </summary>
        private string NewPassphrase()
        {
            const string chars = "0123456789ABCDEFabcdef";
            var result = new char[64];
            var buffer = new byte[1];

            for (var i = 0; i < result.Length; i++)
            {
                do
                {
                    _random.GetBytes(buffer);
                } while (buffer[0] >= 256 - 256 % chars.Length);

                result[i] = chars[buffer[0] % chars.Length];
            }

            return new string(result);
        }

        /// <summary>
        /// Each handler runs on whatever thread publishes the message. The call-barring handlers
        /// are async lambdas, so the hub does not wait for them to finish.
        /// </summary>
        private void SubscribeToMessages()
        {
            _messageHub.Subscribe<StartRefreshingFritzBoxData>(StartRefreshing);
            _messageHub.Subscribe<StopRefreshingFritzBoxData>(StopRefreshing);
            _messageHub.Subscribe<PollingIntervalChanged>(UpdatePollingInterval);
            _messageHub.Subscribe<RefreshFritzBoxData>(RefreshDataNowAsync);
            _messageHub.Subscribe<BlockNumbers>(async x => await AddCallBarringEntry(x));
            _messageHub.Subscribe<UnblockNumbers>(async x => await RemoveCallBarringEntry(x));
            _messageHub.Subscribe<ClearCallList>(ClearCallList);
        }

        /// <summary>
        /// Appends to Settings and relies on StopRefreshing to clear it, so a start after a stop
        /// does not duplicate entries.
        /// </summary>
        private void CreateSettingModels()
        {
            Settings.AddRange(_activeFritzBoxService.GetSettings());
        }

        /// <summary>
        /// Clears the models and re-creates the three raw-data slots, each with DataCollected and
        /// CollectionSuccessful false. RefreshWifiConfiguration then waits for fresh answers from
        /// all three queries.
        /// </summary>
        private void ResetWifiConfigurationData()
        {
            WifiModels.Clear();
            _wifiConfigurationRawDatas.Clear();

            _wifiConfigurationRawDatas.Add(DataCallType.WLANConfigurationClient, new WifiConfigurationRawData());
            _wifiConfigurationRawDatas.Add(DataCallType.WLANConfigurationClient2, new WifiConfigurationRawData());
            _wifiConfigurationRawDatas.Add(DataCallType.WLANConfigurationClient3, new WifiConfigurationRawData());
        }

        /// <summary>
        /// Runs only from Stopped, so a second start message while Started is ignored. The raw-data
        /// slots and a new cancellation source must exist before the first data round, because the
        /// WLAN calls index the dictionary and the session refresh checks the token.
        /// </summary>
        private void StartRefreshing(StartRefreshingFritzBoxData obj)
        {
            if (ServiceState == ServiceState.Stopped)
            {
                ServiceState = ServiceState.Started;

                InitRenamingNetworkDevicesFeature();

                CreateSettingModels();

                ResetWifiConfigurationData();

                _cancellationTokenSource = new CancellationTokenSource();

                _log?.Info("Start updating settings");
                // This first round runs synchronously on the publishing thread under _syncLock;
                // only the resulting data calls go to the thread pool.
                UpdateSessionIdAndRefreshData();

                // Converts minutes to milliseconds: a polling interval of 5 gives 300000 ms. The
                // first tick comes one full interval after the start. An interval of zero or less
                // makes the timer's Interval setter throw ArgumentException.
                _timer.Interval = TimeSpan.FromMinutes(_appSettings.PollingInterval).TotalMilliseconds;
                // Removing the handler before adding it keeps a single handler across repeated
                // start and stop cycles.
                _timer.Elapsed -= UpdateDataThroughTimer;
                _timer.Elapsed += UpdateDataThroughTimer;
                _timer.Start();
            }
        }

        /// <summary>
        /// Runs only from Started. It cancels the token so session refreshes and timer ticks
        /// publish nothing, then drops the collected data and the collected flags. NetworkDevices
        /// and the WLAN raw data stay as they are until the next start resets or rebuilds them.
        /// </summary>
        private void StopRefreshing(StopRefreshingFritzBoxData obj)
        {
            if (ServiceState == ServiceState.Started)
            {
                _log?.Info("Stop updating settings");
                ServiceState = ServiceState.Stopped;

                RenamingHostInfo = null;
                IsRenamingSupported = false;

                _timer.Stop();
                // Pending data-call tasks are not tied to this token and keep running, so their
                // results can still land in the lists after the clears below.
                _cancellationTokenSource.Cancel();
                _knownWifiDevices.Clear();
                _knownNetDevices.Clear();
                LogEntries.Clear();
                Settings.Clear();
                WifiModels.Clear();
                Calls.Clear();
                BarringPhoneBooks.Clear();

                _logsCollected = false;
                _wifiDataCollected = false;
                _wifiDevicesCollected = false;
                _netDevicesCollected = false;
                _extendedWifiLoggingDialogShown = false;
            }
        }

        /// <summary>
        /// Queries host info on the thread pool and sets the renaming properties in a continuation,
        /// so StartRefreshing returns without waiting. If the task faults, reading Result throws,
        /// and the catch turns that into not supported.
        /// </summary>
        private void InitRenamingNetworkDevicesFeature()
        {
            Task.Run(async () => await GetHostInfoAsync())
                .ContinueWith(task =>
                {
                    try
                    {
                        if (task?.Result != null)
                        {
                            RenamingHostInfo = task.Result;
                            IsRenamingSupported = true;
                            _log.Info("Renaming is supported");
                        }
                        else
                        {
                            IsRenamingSupported = false;
                            _log.Info("Renaming is not supported");
                        }
                    }
                    catch (Exception e)
                    {
                        RenamingHostInfo = null;
                        IsRenamingSupported = false;
                        _log.Error("Renaming is not supported", e);
                    }
                });
        }

        /// <summary>
        /// Restarts the countdown with the new interval, given in minutes. The timer is started
        /// regardless of ServiceState.
        /// </summary>
        private void UpdatePollingInterval(PollingIntervalChanged obj)
        {
            _timer.Stop();
            _timer.Interval = TimeSpan.FromMinutes(obj.Interval).TotalMilliseconds;
            _timer.Start();
        }

        /// <summary>
        /// Runs on a pool thread for each tick; a token cancelled by StopRefreshing skips the
        /// refresh.
        /// </summary>
        private void UpdateDataThroughTimer(object sender, ElapsedEventArgs e)
        {
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                UpdateSessionIdAndRefreshData();
            }
        }

        /// <summary>
        /// Moves the blocking session refresh off the publisher's thread. The method returns void,
        /// so the publisher does not wait for the refresh.
        /// </summary>
        private void RefreshDataNowAsync(RefreshFritzBoxData obj)
        {
            Task.Run(() => { UpdateSessionIdAndRefreshData(); });
        }

        /// <summary>
        /// Obtains a session id and, on success, starts a full data round. The return value of
        /// RestoreCredentials is ignored, so missing credentials are passed to the connector as
        /// they are, and the connector may change username through ref. UpdateSessionId is
        /// published for every status, but not when the token was cancelled meanwhile, because that
        /// return leaves the lock early.
        /// </summary>
        private void UpdateSessionIdAndRefreshData()
        {
            lock (_syncLock)
            {
                _credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                    out var password);
                var sessionIdResult = HttpFritzBoxConnector.GetSessionId(ref username, password,
                    _activeFritzBoxService.IP.ToString());

                // Checked after the blocking login, because StopRefreshing may have run while it
                // was waiting.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                switch (sessionIdResult.Status)
                {
                    // Success closes any open connection or credential dialog. CallAllData only
                    // queues tasks, so UpdateSessionId below is published right after.
                    case SessionIdResult.SessionIdStatus.Success:
                        _messageHub.Publish(new CloseDialogMessage(new List<DialogType>()
                            { DialogType.ConnectionError, DialogType.CredentialError }));
                        _log?.Info("Start updating settings after receiving SessionId");
                        CallAllData();
                        break;
                    case SessionIdResult.SessionIdStatus.NetworkError:
                        _log.Warn("Could not connect to device (NetworkError). Error message: " +
                                  sessionIdResult.ErrorMessage);
                        // The notification appears only when the router was considered connected,
                        // while the dialog is shown every time.
                        if (_activeFritzBoxService.IsConnected)
                        {
                            _messageHub.Publish(new ShowNotification(NotificationType.ConnectionError));
                        }

                        _messageHub.Publish(new CreateDialogMessage(DialogType.ConnectionError));

                        break;
                    case SessionIdResult.SessionIdStatus.Failed:
                        _log.Warn("Could not connect to device (Failed). Error message: " +
                                  sessionIdResult.ErrorMessage);
                        _messageHub.Publish(new ShowNotification(NotificationType.CredentialError));
                        _messageHub.Publish(new SwitchView("LoginView", ViewContainer.MainWindow));
                        _messageHub.Publish(new CreateDialogMessage(DialogType.CredentialError));
                        // Stops polling after a credential failure. ServiceState stays Started and
                        // the token is not cancelled, so a later RefreshFritzBoxData still runs a
                        // round, and StartRefreshingFritzBoxData is ignored until a stop.
                        _timer.Stop();
                        break;
                }

                _messageHub.Publish(new UpdateSessionId(sessionIdResult.SessionId));
            }
        }

        /// <summary>
        /// Starts thirteen calls that all run in parallel, with no order kept among them. Merged
        /// results depend on the collected flags, not on this order.
        /// </summary>
        private void CallAllData()
        {
            CallData(HttpDataCall.InfoCall);
            CallData(HttpDataCall.SecurityCheckCall);
            CallData(HttpDataCall.MyFritzCall);
            CallData(ClientDataCall.UserClientCall);
            CallData(HttpDataCall.LogCall);
            CallData(HttpDataCall.WSetCall);
            CallData(ClientDataCall.CallBarringListClientCall);
            CallData(ClientDataCall.CallListClientCall);
            CallData(HttpDataCall.WGuestCall);
            CallData(HttpDataCall.NetDevCall);
            CallData(ClientDataCall.GuestWifiFritzBoxesWith5GhzClientCall);
            CallData(ClientDataCall.Wifi24GHzClientCall);
            CallData(ClientDataCall.Wifi5GHzClientCall);
        }

        /// <summary>
        /// Queues the type before starting the work, so IsLastQueuedCall counts this call itself.
        /// The work runs on the thread pool. The continuation runs whether the work completed or
        /// faulted, so the queue entry is removed even when a refresh method throws.
        /// </summary>
        private void CallData(BaseDataCall call)
        {
            lock (_dataCallTypeQueueLock)
            {
                _dataCallTypeQueue.Add(call.Type);
            }

            Task.Run(() =>
                {
                    // Some types share a handler: SecurityCheck and MyFritz both refresh settings,
                    // and the three WLAN types share one client handler.
                    switch (call.Type)
                    {
                        case DataCallType.Info:
                            RefreshInfo(call);
                            break;
                        case DataCallType.SecurityCheck:
                        case DataCallType.MyFritz:
                            RefreshMyFritzSecurity(call);
                            break;
                        case DataCallType.Log:
                            RefreshLog(call);
                            break;
                        case DataCallType.WSet:
                            RefreshWSet(call);
                            break;
                        case DataCallType.NetDev:
                            RefreshNetDev(call);
                            break;
                        case DataCallType.UserInterfaceClient:
                            RefreshUserInterfaceClient(call);
                            break;
                        case DataCallType.CallBarringListClient:
                            CallCallBarringListClient(call);
                            break;
                        case DataCallType.CallListClient:
                            CallCallListClient(call);
                            break;
                        case DataCallType.WLANConfigurationClient:
                        case DataCallType.WLANConfigurationClient2:
                        case DataCallType.WLANConfigurationClient3:
                            CallWLANConfigurationClient(call);
                            break;
                        case DataCallType.WGuest:
                            RefreshWGuest(call);
                            break;
                        default:
                            _log?.Warn($"Unsupported DataCallType used ({call.Type})");
                            break;
                    }
                })
                .ContinueWith(task =>
                {
                    // This runs under the same lock as the queue, and removal comes last, so the
                    // completion helpers still see this call as queued. Several checks may match
                    // one call, and each publishes its own message.
                    lock (_dataCallTypeQueueLock)
                    {
                        if (DataCallTypeHelper.IsLastRefreshLogCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new LogRefreshed());
                        }

                        if (DataCallTypeHelper.IsLastRefreshSecurityCheckCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new DataRefreshed(DataType.Settings, call.Type));
                        }

                        if (DataCallTypeHelper.IsLastRefreshUserInterfaceClientCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new DataRefreshed(DataType.Settings, call.Type));
                        }

                        if (DataCallTypeHelper.IsLastRefreshMyFritzCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new DataRefreshed(DataType.Settings, call.Type));
                        }

                        if (DataCallTypeHelper.IsLastRefreshNetworkCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new DataRefreshed(DataType.Network, DataCallType.Unknown));
                        }

                        if (DataCallTypeHelper.IsLastRefreshWifiCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new DataRefreshed(DataType.Wifi, DataCallType.Unknown));
                        }

                        if (DataCallTypeHelper.IsLastRefreshUpdateInfoCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new IsFirmwareUpdateAvailableChanged());
                        }

                        if (DataCallTypeHelper.IsLastCallListCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new DataRefreshed(DataType.Calls, DataCallType.Unknown));
                        }

                        if (DataCallTypeHelper.IsLastCallBarringListCall(call.Type, _dataCallTypeQueue))
                        {
                            _messageHub.Publish(new DataRefreshed(DataType.BarringCalls, DataCallType.Unknown));
                        }

                        // List.Remove deletes only the first equal entry, so a second pending call
                        // of the same type stays counted.
                        _dataCallTypeQueue.Remove(call.Type);
                    }
                });
        }

        /// <summary>
        /// Feeds the JSON to every setting bound to this call type, SecurityCheck or MyFritz.
        /// </summary>
        private void RefreshMyFritzSecurity(BaseDataCall call)
        {
            ProcessHttpCallResponse(call,
                response => { TriggerSettingsRefresh(Settings, call.Type, response); });
        }

        private void RefreshInfo(BaseDataCall call)
        {
            ProcessHttpCallResponse(call,
                RefreshUpdateAvailableInfo);
        }

        /// <summary>
        /// Log data comes from the active router service rather than ProcessHttpCallResponse, but
        /// the same rule applies: every response is stored, and only the last pending Log call
        /// parses it.
        /// </summary>
        private void RefreshLog(BaseDataCall call)
        {
            var response = _activeFritzBoxService.RetrieveLogResponse();
            _log?.Debug($"DataCall '{call.Type}' done");
            _callStorageService.SaveResponse(call.Type, response);

            if (IsLastQueuedCall(call.Type))
            {
                if (_activeFritzBoxService.IsValidLogResponse(response) == false)
                {
                    _log?.Error($"DataCall '{call.Type}' response invalid");
                    return;
                }

                var responseResult = _activeFritzBoxService.ProcessLogResponse(response, _logTypesLog);

                // A null result leaves LogEntries and _logsCollected unchanged, so the network
                // merge keeps waiting.
                if (responseResult.result != null)
                {
                    LogEntries = responseResult.result;

                    if (responseResult.extendedWifiLoggingResult != null)
                    {
                        ShowExtendedWifiLoggingDialog(responseResult.extendedWifiLoggingResult.Value);
                    }

                    _logsCollected = true;
                    RefreshNetworkDevices();
                }

                // When the log gave no answer about extended wifi logging, the router is asked
                // directly, and only a true reply counts as enabled.
                if (responseResult.extendedWifiLoggingResult == null)
                {
                    var retrieveExtendedWifiLogging = _activeFritzBoxService.RetrieveExtendedWifiLogging();
                    ShowExtendedWifiLoggingDialog(retrieveExtendedWifiLogging == true);
                }
            }
        }

        /// <summary>
        /// Shows the dialog only if logging is off, the stored preference still allows the warning,
        /// it has not been shown in this session, and the router is connected. The flag is set
        /// before publishing.
        /// </summary>
        private void ShowExtendedWifiLoggingDialog(bool result)
        {
            if (result == false &&
                _storageService.ReadShowExtendedWifiLoggingDisabledWarning() &&
                _extendedWifiLoggingDialogShown == false &&
                _activeFritzBoxService.IsConnected)
            {
                _extendedWifiLoggingDialogShown = true;

                _messageHub.Publish(new CreateDialogMessage(DialogType.ExtendedWifiLogging));
            }
        }

        /// <summary>
        /// Works in two steps: a SOAP call returns the phonebook URL, then the XML at that URL is
        /// downloaded and parsed. Async calls are blocked on with Result, so failures arrive
        /// wrapped in AggregateException, and each inner exception is logged.
        /// </summary>
        private void CallCallBarringListClient(BaseDataCall call)
        {
            _credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                out var password);

            try
            {
                var result = new OnTelClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout, username, password)
                    .GetCallBarringListAsync().Result;

                // A null result or URL ends the call with an error log, and BarringPhoneBooks
                // keeps its previous contents.
                if (result?.NewPhonebookURL == null)
                {
                    _log?.Error($"Error while calling {call.Type}. No url provided.");
                    return;
                }

                try
                {
                    using (var handler = new HttpClientHandler()
                    {
                        ServerCertificateCustomValidationCallback = (message, certificate2, arg3, arg4) => true
                    })
                    using (var client = new HttpClient(handler))
                    {
                        var urlResult = client.GetAsync(result.NewPhonebookURL).Result;

                        if (urlResult.IsSuccessStatusCode)
                        {
                            var content = urlResult.Content.ReadAsStringAsync().Result;

                            var parsedData =
                                SerializationHelper.XmlDeserializeFromString<CallBarringList>(content);
                            _log?.Debug($"{call.Type} ClientDataCall done");
                            _callStorageService.SaveResponse(call.Type, parsedData);

                            // Only the last pending barring-list call applies its data; earlier
                            // ones are only stored.
                            if (IsLastQueuedCall(call.Type))
                            {
                                RefreshCallBarringList(parsedData);
                            }
                        }
                        else
                        {
                            // A non-success status is logged as a warning and leaves
                            // BarringPhoneBooks unchanged.
                            _log?.Warn(
                                $"Could not retrieve call barring list. Reason: {urlResult.StatusCode}:{urlResult.ReasonPhrase}");
                        }
                    }
                }
                catch (Exception e)
                {
                    _log?.Error("Error while retrieving call barring list", e);
                }
            }
            catch (HttpRequestException hre)
            {
                _log?.Error("Error while retrieving calling barring list client information #1", hre);
            }
            catch (AggregateException ae)
            {
                if (ae?.InnerExceptions != null)
                {
                    foreach (var e in ae.InnerExceptions)
                    {
                        _log?.Error("Error while retrieving calling barring list client information #2", e);
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while retrieving calling barring list client information #3", e);
            }
        }

        /// <summary>
        /// Follows the same two-step flow as CallCallBarringListClient, using the call list URL and
        /// CallList XML, and applies the result to Calls.
        /// </summary>
        private void CallCallListClient(BaseDataCall call)
        {
            _credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                out var password);

            try
            {
                var result = new OnTelClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout, username, password)
                    .GetCallListUrlAsync().Result;

                if (result?.NewCallListURL == null)
                {
                    _log?.Error($"Error while calling {call.Type}. No url provided.");
                    return;
                }

                try
                {
                    using (var handler = new HttpClientHandler()
                    {
                        ServerCertificateCustomValidationCallback = (message, certificate2, arg3, arg4) => true
                    })
                    using (var client = new HttpClient(handler))
                    {
                        var urlResult = client.GetAsync(result.NewCallListURL).Result;

                        if (urlResult.IsSuccessStatusCode)
                        {
                            var content = urlResult.Content.ReadAsStringAsync().Result;

                            var parsedData = SerializationHelper.XmlDeserializeFromString<CallList>(content);
                            _log?.Debug($"{call.Type} ClientDataCall done");
                            _callStorageService.SaveResponse(call.Type, parsedData);

                            // Only the last pending call-list call replaces Calls; earlier ones
                            // are only stored.
                            if (IsLastQueuedCall(call.Type))
                            {
                                RefreshCallList(parsedData);
                            }
                        }
                        else
                        {
                            _log?.Warn(
                                $"Could not retrieve call list. Reason: {urlResult.StatusCode}:{urlResult.ReasonPhrase}");
                        }
                    }
                }
                catch (Exception e)
                {
                    _log?.Error("Error while retrieving call list", e);
                }
            }
            catch (HttpRequestException hre)
            {
                _log?.Error("Error while retrieving call list client information #1", hre);
            }
            catch (AggregateException ae)
            {
                if (ae?.InnerExceptions != null)
                {
                    foreach (var e in ae.InnerExceptions)
                    {
                        _log?.Error("Error while retrieving call list client information #2", e);
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while retrieving call list client information #3", e);
            }
        }

        /// <summary>
        /// Passes the WGuest JSON to RefreshWGuestData, which sets the guest network's passphrase
        /// on the matching model.
        /// </summary>
        private void RefreshWGuest(BaseDataCall call)
        {
            ProcessHttpCallResponse(call, response => { RefreshWGuestData(response); });
        }

        /// <summary>
        /// Parses the wifi settings. When KnownWlanDevices is missing, neither the device list nor
        /// the keys change, yet the flag is still set and the merge uses the previous devices. An
        /// exception before the flag, such as from a null Data, leaves the flag unset.
        /// </summary>
        private void RefreshWSet(BaseDataCall call)
        {
            ProcessHttpCallResponse(call, response =>
            {
                try
                {
                    var settings = JsonSerializer.Deserialize<WSetResponse>(response);

                    if (settings.Data.WlanSettings?.KnownWlanDevices != null)
                    {
                        RefreshWifiDevices(settings);
                        RefreshWifiModelKeys(settings);
                    }

                    _wifiDevicesCollected = true;
                    RefreshNetworkDevices();
                }
                catch (JsonException je)
                {
                    _log.Error("Error while deserializing wifi data", je);
                    LogHelper.LogInvalidData(_log, response, je.Path);
                }
                catch (Exception e)
                {
                    _log.Error("Error while refreshing wifi data", e);
                }
            });
        }

        /// <summary>
        /// The flag is set even when RefreshNetDevices could not parse the response and kept the
        /// previous list. Any exception RefreshNetDevices lets through reaches CallData's task and
        /// skips the flag.
        /// </summary>
        private void RefreshNetDev(BaseDataCall call)
        {
            ProcessHttpCallResponse(call, response =>
            {
                RefreshNetDevices(response);
                _netDevicesCollected = true;
                RefreshNetworkDevices();
            });
        }

        /// <summary>
        /// Fetches firmware update info through the SOAP client, blocking on Result. The last
        /// pending call of this type pushes AutoUpdateMode into the matching setting.
        /// </summary>
        private void RefreshUserInterfaceClient(BaseDataCall call)
        {
            _credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                out var password);

            try
            {
                XUpdateInfo result = new UserInterfaceClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout,
                    username, password).GetUpdateInfoAsync().Result;
                _log?.Debug($"{call.Type} ClientDataCall done");
                _callStorageService.SaveResponse(call.Type, result);

                if (IsLastQueuedCall(call.Type))
                {
                    TriggerSettingsRefresh(Settings, call.Type, result);
                }
            }
            catch (HttpRequestException hre)
            {
                _log?.Error("Error while retrieving user interface client information #1", hre);
            }
            catch (AggregateException ae)
            {
                if (ae?.InnerExceptions != null)
                {
                    foreach (var e in ae.InnerExceptions)
                    {
                        _log?.Error("Error while retrieving user interface client information #2", e);
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while retrieving user interface client information #3", e);
            }
        }

        /// <summary>
        /// Shared path for web-page calls. It fetches with the current session id and IP and stores
        /// every response. The callback runs only for the last pending call of the type and only
        /// when the response parses as JSON. The call is cast with as, so a call that is not an
        /// HttpDataCall reaches GetCall as null.
        /// </summary>
        private void ProcessHttpCallResponse(BaseDataCall call, Action<string> callback)
        {
            var response = HttpFritzBoxConnector.GetCall(_log, _activeFritzBoxService.SessionId,
                _activeFritzBoxService.IP, call as HttpDataCall);
            _log?.Debug($"HttpDataCall '{call.Type}' done");
            _callStorageService.SaveResponse(call.Type, response);

            if (IsLastQueuedCall(call.Type))
            {
                if (JsonHelper.IsValidJson(_log, response) == false)
                {
                    _log?.Error($"HttpDataCall '{call.Type}' response invalid");
                    return;
                }

                callback(response);
            }
        }

        /// <summary>
        /// True when exactly one entry of this type is pending, which is this call's own, queued by
        /// CallData. If a timer round and a manual refresh both queued NetDev, the count is 2, and
        /// a call that sees that only stores its response.
        /// </summary>
        private bool IsLastQueuedCall(DataCallType callType)
        {
            lock (_dataCallTypeQueueLock)
            {
                return _dataCallTypeQueue.Count(dct => dct == callType) == 1;
            }
        }

        /// <summary>
        /// Queries one of the three WLAN configuration clients, chosen by call type, and records
        /// the result in its raw-data slot. A failed query still marks the slot as collected with
        /// CollectionSuccessful false, which lets RefreshWifiConfiguration decide the band layout.
        /// </summary>
        private void CallWLANConfigurationClient(BaseDataCall call)
        {
            _credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                out var password);

            try
            {
                Task<WLANInfo> request = null;

                switch (call.Type)
                {
                    case DataCallType.WLANConfigurationClient:
                        request = new WLANConfigurationClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout,
                            username, password).GetInfoAsync();
                        break;
                    case DataCallType.WLANConfigurationClient2:
                        request = new WLANConfigurationClient2(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout,
                            username, password).GetInfoAsync();
                        break;
                    case DataCallType.WLANConfigurationClient3:
                        request = new WLANConfigurationClient3(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout,
                            username, password).GetInfoAsync();
                        break;
                }

                // A type outside the three WLAN types yields no request and ends without touching
                // the raw data.
                if (request == null)
                {
                    return;
                }

                // Polls IsCompleted in a tight loop until the task finishes, so the state checks
                // below read a final status.
                do
                {
                } while (request.IsCompleted == false);

                if (request.IsFaulted)
                {
                    _log?.Error($"Error while calling {call.Type} #1", request.Exception);
                    RefreshWifiConfigurationRawDataByDataCallType(call.Type, null);
                }
                else
                {
                    RefreshWifiConfigurationRawDataByDataCallType(call.Type, request.Result);
                }

                // A faulted query was handled above; the wifi models are still refreshed below.
                if (request.IsCanceled == false && request.IsFaulted == false)
                {
                    try
                    {
                        request.Wait();
                        _log?.Debug($"{call.Type} ClientDataCall done");
                        _callStorageService.SaveResponse(call.Type, request.Result);
                    }
                    catch (Exception e)
                    {
                        _log?.Error($"Error while calling {call.Type} #2", e);
                        return;
                    }
                }

                // Only the last pending call of this type tries to build the models;
                // RefreshWifiConfiguration itself waits until all three slots are collected.
                if (IsLastQueuedCall(call.Type))
                {
                    RefreshWifiConfiguration();
                }
            }
            catch (HttpRequestException hre)
            {
                _log?.Error(
                    "Error while retrieving wifi configuration client information #1", hre);
            }
            catch (AggregateException ae)
            {
                if (ae.InnerException is SoapFaultException)
                {
                    //Will occur in older devices when WLANConfigurationClient3 is called
                    return;
                }

                if (ae?.InnerExceptions != null)
                {
                    foreach (var e in ae.InnerExceptions)
                    {
                        _log?.Error("Error while retrieving wifi configuration client information #2", e);
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while retrieving wifi configuration client information #3", e);
            }
        }

        /// <summary>
        /// Finds the model for a band or creates it with the given call type. An existing model
        /// keeps the call type it was created with, so a guest model first built from the second
        /// client stays that way until ResetWifiConfigurationData.
        /// </summary>
        private void RefreshWifiModel(DataCallType dataCallType, DeviceConnectionType deviceConnectionType)
        {
            var wifiModel = WifiModels.FirstOrDefault(wm => wm.DeviceConnectionType == deviceConnectionType);

            if (wifiModel == null)
            {
                wifiModel = new WifiModel(dataCallType, deviceConnectionType);
                WifiModels.Add(wifiModel);
            }

            wifiModel.Refresh(_wifiConfigurationRawDatas[dataCallType].WLANInfo);
        }

        /// <summary>
        /// Runs only once all three slots are collected, and the 2.4 GHz model always comes from
        /// the first client. If the third client succeeded, the second is 5 GHz and the third is
        /// guest. Otherwise the second is taken as guest and no 5 GHz model is made. For example,
        /// if the third query faulted, slot 3 has CollectionSuccessful false and client 2 feeds
        /// GuestWifi.
        /// </summary>
        private void RefreshWifiConfiguration()
        {
            lock (_refreshWifiConfigurationLock)
            {
                if (_wifiConfigurationRawDatas.All(wcrd => wcrd.Value.DataCollected) == false)
                {
                    return;
                }

                RefreshWifiModel(DataCallType.WLANConfigurationClient, DeviceConnectionType.Wifi24);

                if (_wifiConfigurationRawDatas[DataCallType.WLANConfigurationClient3].CollectionSuccessful)
                {
                    RefreshWifiModel(DataCallType.WLANConfigurationClient2, DeviceConnectionType.Wifi5);
                    RefreshWifiModel(DataCallType.WLANConfigurationClient3, DeviceConnectionType.GuestWifi);
                }
                else
                {
                    RefreshWifiModel(DataCallType.WLANConfigurationClient2, DeviceConnectionType.GuestWifi);
                }

                // Marks the wifi configuration as one of the four merge inputs and tries the
                // merge.
                _wifiDataCollected = true;
                RefreshNetworkDevices();
            }
        }

        /// <summary>
        /// Merges log, wifi-device, net-device and wifi-configuration data into NetworkDevices once
        /// all four flags are set; a call returns at the first flag that is false. The flags are
        /// reset at the end, so the next merge needs a new round from every source.
        /// </summary>
        private void RefreshNetworkDevices()
        {
            if (_logsCollected == false)
            {
                return;
            }

            if (_wifiDevicesCollected == false)
            {
                return;
            }

            if (_netDevicesCollected == false)
            {
                return;
            }

            if (_wifiDataCollected == false)
            {
                return;
            }

            var networkDevices = new List<NetworkDevice>();

            // SSIDs per band come from the wifi models, and a missing model gives an empty string.
            var ssid24GHz = WifiModels.FirstOrDefault(wm => wm.DeviceConnectionType == DeviceConnectionType.Wifi24)
                            ?.Ssid ?? string.Empty;
            var ssid5GHz = WifiModels.FirstOrDefault(wm => wm.DeviceConnectionType == DeviceConnectionType.Wifi5)
                            ?.Ssid ?? string.Empty;
            var ssidGuest = WifiModels.FirstOrDefault(wm => wm.DeviceConnectionType == DeviceConnectionType.GuestWifi)
                             ?.Ssid ?? string.Empty;

            _log?.Debug("ssidGuest:" + ssidGuest + " ssid5GHz:" + ssid5GHz + " ssid24GHz:" + ssid24GHz);
            var ssid = string.Empty;
            
            // Deferred query over the current LogEntries; it is enumerated again for every device
            // and for the guest pass below.
            var wifiLogs = LogEntries.Where(log => LogTypeHelper.IsWifiDeviceDetectedEvent(log.LogType));

            lock (_knownNetDevicesLock)
            {
                foreach (var networkDevice in _knownNetDevices)
                {
                    // MACs are compared in lower case, and the lowered value is also what
                    // NetworkDevice.Mac stores.
                    var macAddress = networkDevice.Mac.ToLower();
                    var lastSeenLogs = wifiLogs.Where(x => x.MacAddress.ToLower().Equals(macAddress));

                    DateTime? lastSeenDateTime = null;

                    // Any is checked first because Max on an empty sequence throws
                    // InvalidOperationException; a device with no wifi log entry gets a null
                    // LastSeen.
                    if (lastSeenLogs.Any())
                    {
                        lastSeenDateTime = lastSeenLogs.Max(x => x.DateTime);
                    }

                    var ip4AddressString = networkDevice.Ipv4?.Ip ?? string.Empty;

                    // Devices not found among the known wifi devices are treated as
                    // cable-connected.
                    var connectionType = DeviceConnectionType.Cable;

                    // A wifi device matches when either band's MAC equals this MAC, or when its IP
                    // equals this device's IPv4 text; the first match wins.
                    var knownWifiDevice = _knownWifiDevices.FirstOrDefault(x =>
                        macAddress.Equals(x.Bands?.Ghz24?.Mac.ToLower()) ||
                        macAddress.Equals(x.Bands?.Ghz5?.Mac.ToLower()) ||
                        ip4AddressString.Equals(x.IP));

                    if (knownWifiDevice != null)
                    {
                        // A guest type, compared case-insensitively, wins. Otherwise the 2.4 GHz
                        // band is checked before 5 GHz, so a device listing both bands is classed
                        // as Wifi24.
                        if (knownWifiDevice.Type.ToLower().Equals("guest"))
                        {
                            connectionType = DeviceConnectionType.GuestWifi;
                        }
                        else if (knownWifiDevice.Bands?.Ghz24 != null)
                        {
                            connectionType = DeviceConnectionType.Wifi24;
                        }
                        else if (knownWifiDevice.Bands?.Ghz5 != null)
                        {
                            connectionType = DeviceConnectionType.Wifi5;
                        }
                        else
                        {
                            connectionType = DeviceConnectionType.UnknownWifi;
                        }
                    }

                    switch (connectionType)
                    {
                        case DeviceConnectionType.GuestWifi:
                            ssid = ssidGuest;
                            break;
                        case DeviceConnectionType.Wifi24:
                            ssid = ssid24GHz;
                            break;
                        case DeviceConnectionType.Wifi5:
                            ssid = ssid5GHz;
                            break;
                        case DeviceConnectionType.UnknownWifi:
                            // For an unknown band the 2.4 GHz SSID is used, falling back to the 5
                            // GHz one when it is empty or whitespace.
                            ssid = string.IsNullOrWhiteSpace(ssid24GHz) ? ssid5GHz : ssid24GHz;
                            break;
                        default:
                            ssid = string.Empty;
                            break;
                    }

                    // Ip prefers IPv4 and falls back to IPv6 when the IPv4 entry or its address is
                    // null.
                    networkDevices.Add(new NetworkDevice()
                    {
                        Ip = networkDevice.Ipv4?.Ip ?? networkDevice.Ipv6?.Ip,
                        IsConnected = networkDevice.IsActive,
                        Mac = macAddress,
                        Name = networkDevice.Name,
                        LastSeen = lastSeenDateTime,
                        SSID = ssid,
                        ConnectionType = connectionType
                    });
                }
            }

            _log?.Debug(
                $"NetDevices from netDev connected:{networkDevices.Count(device => device.IsConnected)} not connected:{networkDevices.Count(device => !device.IsConnected)}");

            // Guest devices seen only in the log are added as disconnected, one per MAC. The All
            // check also sees entries added in this loop, so the first matching log entry supplies
            // the IP and LastSeen.
            foreach (var wiFiLogEntry in wifiLogs)
            {
                var mac = wiFiLogEntry.MacAddress.ToLower();

                if (LogTypeHelper.IsGuestWifiDeviceDetectedEvent(wiFiLogEntry.LogType) &&
                    networkDevices.All(wl => !wl.Mac.Equals(mac)))
                {
                    networkDevices.Add(new NetworkDevice()
                    {
                        Ip = wiFiLogEntry.IPAddress,
                        IsConnected = false,
                        Mac = mac,
                        LastSeen = wiFiLogEntry.DateTime,
                        SSID = string.Empty,
                        ConnectionType = DeviceConnectionType.GuestWifi
                    });
                }
            }

            // A new list is assigned rather than editing the old one, so readers holding the
            // previous list do not see it change.
            NetworkDevices = networkDevices;

            _logsCollected = false;
            _wifiDevicesCollected = false;
            _netDevicesCollected = false;
            _wifiDataCollected = false;
        }

        /// <summary>
        /// Reads data.fritzos.isUpdateAvail, defaulting to false. A notification with the model
        /// name is published only on a change from false to true: polls of true, true give one
        /// notification, while true, false, true give two.
        /// </summary>
        private void RefreshUpdateAvailableInfo(string infoResponse)
        {
            var jsonData = new JsonData(_log, infoResponse);
            var isUpdateAvailable = jsonData.ReadBoolSetting("data.fritzos.isUpdateAvail", false);

            if (isUpdateAvailable && IsFirmwareUpdateAvailable == false)
            {
                _messageHub.Publish(new ShowNotification(NotificationType.FirmwareUpdateAvailable,
                    _activeFritzBoxService.ModelName));
            }

            IsFirmwareUpdateAvailable = isUpdateAvailable;
        }

        /// <summary>
        /// Copies the guest keyword to the wifi model whose SSID equals the guest SSID. A model
        /// gets it only if RefreshWifiConfiguration has already created that model when this runs.
        /// Parse errors are logged with the JSON path.
        /// </summary>
        private void RefreshWGuestData(dynamic response)
        {
            try
            {
                WGuestResponse wGuestResponse = JsonSerializer.Deserialize<WGuestResponse>(response);

                if (wGuestResponse.Data.WlanData != null)
                {
                    var wifiModel = WifiModels.FirstOrDefault(wm =>
                        wm.Ssid == wGuestResponse.Data.WlanData?.Ssid);

                    if (wifiModel != null)
                    {
                        wifiModel.Passphrase = wGuestResponse.Data.WlanData.Keyword;
                    }
                }
            }
            catch (JsonException je)
            {
                _log.Error("Error while deserializing wifi guest data", je);
                LogHelper.LogInvalidData(_log, response, je.Path);
            }
            catch (Exception e)
            {
                _log.Error("Error while refreshing wifi guest data", e);
            }
        }

        /// <summary>
        /// Every model whose SSID equals the WSet SSID gets the keyword, so two bands sharing an
        /// SSID both receive it.
        /// </summary>
        private void RefreshWifiModelKeys(WSetResponse wSetResponse)
        {
            foreach (var wifiModel in WifiModels.Where(wm => wm.Ssid == wSetResponse.Data.WlanSettings.Ssid))
            {
                wifiModel.Passphrase = wSetResponse.Data.WlanSettings.Keyword;
            }
        }

        private void RefreshWifiDevices(WSetResponse wSetResponse)
        {
            // Network devices are built from this list under the same lock.
            lock (_knownNetDevicesLock)
            {
                _knownWifiDevices.Clear();

                foreach (var knownWlanDevice in wSetResponse.Data.WlanSettings.KnownWlanDevices)
                {
                    _knownWifiDevices.Add(knownWlanDevice);
                }
            }
        }

        /// <summary>
        /// Parses NetDev JSON in the current layout first, then in the older one. When both fail,
        /// the error is logged and the previous device list is kept. On success the list is rebuilt
        /// with active devices first, marked IsActive true, then passive ones marked false.
        /// </summary>
        private void RefreshNetDevices(dynamic response)
        {
            lock (_knownNetDevicesLock)
            {
                NetDevResponse netResponse;

                try
                {
                    netResponse = JsonSerializer.Deserialize<NetDevResponse>(response);
                }
                catch (JsonException)
                {
                    try
                    {
                        //Sometimes the HostDevice contains a list of Ipv4Addresses/Ipv6Addresses instead of one device
                        netResponse = MapToNetResponse(JsonSerializer.Deserialize<NetDevResponseOLD>(response));
                    }
                    catch (Exception e)
                    {
                        _log.Error(e);
                        return;
                    }
                }

                _knownNetDevices.Clear();

                if (netResponse.Data.Active != null)
                {
                    foreach (var knownNetDevice in netResponse.Data.Active)
                    {
                        knownNetDevice.IsActive = true;
                        _knownNetDevices.Add(knownNetDevice);
                    }
                }

                if (netResponse.Data.Passive != null)
                {
                    foreach (var knownNetDevice in netResponse.Data.Passive)
                    {
                        knownNetDevice.IsActive = false;
                        _knownNetDevices.Add(knownNetDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the settings tree depth-first and refreshes each setting bound to dataCallType. It
        /// recurses into the Children of every setting, matched or not, so Children must never be
        /// null. JSON call types refresh SettingBase instances from a JsonData wrapper.
        /// UserInterfaceClient only updates the FirmwareAutoUpdateMode setting, with AutoUpdateMode
        /// cast to int.
        /// </summary>
        private void TriggerSettingsRefresh(List<ISetting> settings, DataCallType dataCallType, dynamic response)
        {
            foreach (var setting in settings)
            {
                if (setting.DataCallType == dataCallType)
                {
                    switch (dataCallType)
                    {
                        case DataCallType.SecurityCheck:
                        case DataCallType.Info:
                        case DataCallType.MyFritz:
                        case DataCallType.Log:
                            var jsonData = new JsonData(_log, response);

                            if (setting is SettingBase settingChild)
                            {
                                settingChild.Refresh(jsonData);
                            }
                            break;
                        case DataCallType.UserInterfaceClient:
                            var xUpdateInfo = response as XUpdateInfo;

                            if (setting.SettingType == SettingType.FirmwareAutoUpdateMode)
                            {
                                (setting as IntSetting).Refresh((int) xUpdateInfo.AutoUpdateMode);
                            }
                            break;
                        default:
                            break;
                    }
                }

                TriggerSettingsRefresh(setting.Children, dataCallType, response);
            }
        }

        /// <summary>
        /// Marks the slot collected in every case. CollectionSuccessful is true only for a non-null
        /// WLANInfo, and the guest client choice in other methods relies on that.
        /// </summary>
        private void RefreshWifiConfigurationRawDataByDataCallType(DataCallType dataCallType, WLANInfo wlanInfo)
        {
            _wifiConfigurationRawDatas[dataCallType].CollectionSuccessful = wlanInfo != null;
            _wifiConfigurationRawDatas[dataCallType].DataCollected = true;
            _wifiConfigurationRawDatas[dataCallType].WLANInfo = wlanInfo;
        }

        /// <summary>
        /// A non-empty call array replaces Calls with a new list; a null or empty one clears the
        /// current list in place.
        /// </summary>
        private void RefreshCallList(CallList callList)
        {
            if (callList?.Calls != null && callList.Calls.Length > 0)
            {
                Calls = callList.Calls.ToList();
            }
            else
            {
                Calls.Clear();
            }
        }

        private void RefreshCallBarringList(CallBarringList phonebooks)
        {
            if (phonebooks?.PhoneBooks != null && phonebooks.PhoneBooks.Length > 0)
            {
                BarringPhoneBooks = phonebooks.PhoneBooks.ToList();
            }
            else
            {
                BarringPhoneBooks.Clear();
            }
        }

        /// <summary>
        /// Drops entries whose number equals, as an exact string, a contact number in any loaded
        /// barring phonebook; this changes the message's own Entries list. With nothing left, no
        /// request is made. Entries are sent one at a time, and an exception stops the rest and
        /// skips both the list refresh and the notification.
        /// </summary>
        private async Task AddCallBarringEntry(BlockNumbers blockNumbers)
        {
            blockNumbers.Entries.RemoveAll(
                x => BarringPhoneBooks
                    .Where(pb => pb.Contacts != null)
                    .Any(y => y.Contacts.Any(c =>
                        c.Telephony.Number.Value == x.Number)));

            if (blockNumbers.Entries.Count == 0)
            {
                return;
            }

            if (_credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                    out var password))
            {
                try
                {
                    var client = new OnTelClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout, username,
                        password);

                    foreach (var entry in blockNumbers.Entries)
                    {
                        var data = new PhonebookEntryData(entry.Number, entry.Name);
                        await client.SetCallBarringEntryAsync(
                            SerializationHelper.XmlSerializeToString(data));
                    }

                    // Re-reads the barring list so BarringPhoneBooks reflects the added numbers.
                    CallData(ClientDataCall.CallBarringListClientCall);

                    if (blockNumbers.ProvidedByService)
                    {
                        _messageHub.Publish(new ShowNotification(NotificationType.NewScamNumbersAdded));
                    }
                }
                catch (Exception e)
                {
                    _log.Error("Error while adding entry to call barring list", e);
                }
            }
            else
            {
                _log?.Error("Error while retrieving credentials for " + _activeFritzBoxService.UDN);
            }
        }

        /// <summary>
        /// Each ID is removed in its own try, so a failed deletion is logged and the others still
        /// run. The barring list is then refreshed, unless building the client itself failed.
        /// </summary>
        private async Task RemoveCallBarringEntry(UnblockNumbers unblockNumbers)
        {
            if (_credentialStorageService.RestoreCredentials(_activeFritzBoxService.UDN, out var username,
                    out var password))
            {
                try
                {
                    var client = new OnTelClient(_activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout, username,
                        password);

                    foreach (var id in unblockNumbers.IDs)
                    {
                        try
                        {
                            await client.DeleteCallBarringEntryByUIDAsync(id);
                        }
                        catch (Exception e)
                        {
                            _log?.Error($"Error while removing number with id '{id}' from call barring list", e);
                        }
                    }

                    CallData(ClientDataCall.CallBarringListClientCall);
                }
                catch (Exception e)
                {
                    _log.Error("Error while removing entry to call barring list", e);
                }
            }
            else
            {
                _log?.Error("Error while retrieving credentials for " + _activeFritzBoxService.UDN);
            }
        }

        /// <summary>
        /// Posts the clear request from the thread pool with the current session id, then re-reads
        /// the call list. Any failure is logged, and the call list refresh is then skipped.
        /// </summary>
        private void ClearCallList(ClearCallList clearCallList)
        {
            Task.Run(() =>
            {
                try
                {
                    var postData = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("sid", _activeFritzBoxService.SessionId), //FRITZ!Box Session Id.
                        new KeyValuePair<string, string>("lang", "de"), //Language.
                        new KeyValuePair<string, string>("xhrId", ""), //XHR Id.
                        new KeyValuePair<string, string>("clear", ""), //Clear flag.
                        new KeyValuePair<string, string>("callstab", "all")
                    });

                    HttpFritzBoxConnector.ExecuteCall(_log, postData, _activeFritzBoxService.IP,
                        "fon_num/foncalls_list.lua");

                    _log?.Debug("HttpDataCall for clearing call list done");
                    CallData(ClientDataCall.CallListClientCall);
                }
                catch (Exception e)
                {
                    _log.Error("Error while clearing call list", e);
                }
            });
        }

        /// <summary>
        /// Holds per-query state for one WLAN configuration client. DataCollected marks that the
        /// query finished, CollectionSuccessful that it returned data, and WLANInfo holds that data
        /// or null.
        /// </summary>
        private class WifiConfigurationRawData
        {
            public bool DataCollected { get; set; }

            public bool CollectionSuccessful { get; set; }

            public WLANInfo WLANInfo { get; set; }
        }
    }
}
