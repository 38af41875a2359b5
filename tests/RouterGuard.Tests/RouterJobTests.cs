/*
 * Runs the router-facing jobs end to end against a RouterHarness built from a firmware string. The
 * jobs cover login and session ids, event-log polling, discovery from a search answer, security
 * settings, Wi-Fi, network devices, the call list, call barring and stored raw responses. Tests
 * reach the app only through the message hub: they publish requests, record the messages the app
 * publishes, and compare the app's data service with the harness router's own data. Both classes
 * share the "Router" collection, so xUnit runs them one at a time. Background work is awaited with
 * WaitUntil on a recorded count or a state.
 */
using RouterGuard.Helper;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using System.Linq;
using Autofac;
using Xunit;

namespace RouterGuard.Tests
{
    /// <summary>
    /// Login and event-log jobs; each test builds its own harness and disposes it at the end.
    /// </summary>
    [Collection("Router")]
    public class LoginAndLogJobTests
    {
        [Fact]
        public void LoginStartsMonitoringAndWrongPasswordIsReported()
        {
            using var harness = new RouterHarness("7.57");
            // Recording starts before the login, so the first refresh that follows the login is
            // captured.
            var states = harness.Hub.Record<DataServiceStateChanged>();
            var refreshed = harness.Hub.Record<LogRefreshed>();

            Assert.Equal(SessionIdResult.SessionIdStatus.Success, harness.LogIn().Status);
            // The test waits for the first LogRefreshed, which shows that monitoring started by
            // itself after the successful login.
            RouterHarness.WaitUntil(() => refreshed.Count > 0);
            Assert.True(harness.Active.IsConnected);
            Assert.Equal(ServiceState.Started, harness.Data.ServiceState);

            // Monitoring is stopped first, so the failed second login is not mixed up with polling
            // left over from the first session.
            harness.Hub.Publish(new StopRefreshingFritzBoxData(false));
            var notifications = harness.Hub.Record<ShowNotification>();
            var dialogs = harness.Hub.Record<CreateDialogMessage>();
            Assert.Equal(SessionIdResult.SessionIdStatus.Failed, harness.LogIn("wrong").Status);
            Assert.False(harness.Active.IsConnected);

            // The wrong password is stored and a new session id is pushed, so the job runs with
            // bad stored credentials; that must raise both a credential-error dialog and a
            // credential-error notification.
            harness.Credentials.StoreCredentials(harness.Device.UDN, "admin", "wrong");
            harness.Hub.Publish(new UpdateSessionId("0123456789abcdef"));
            RouterHarness.WaitUntil(() => dialogs.Any(x => x.DialogType == DialogType.CredentialError));
            Assert.Contains(notifications, x => x.NotificationType == NotificationType.CredentialError);
        }

        [Fact]
        public void MonitoringStoppedAndStartedAgainPollsOncePerTick()
        {
            using var harness = new RouterHarness("7.57");
            // A very short interval, together with the stop and restart below, checks that each
            // tick after a restart still causes a single poll, counted here as UpdateSessionId
            // messages over 1.5 s.
            harness.AppSettings.PollingInterval = 0.005;
            harness.LogInAndPoll();
            harness.Hub.Publish(new StopRefreshingFritzBoxData(false));
            harness.Hub.Publish(new StartRefreshingFritzBoxData());

            var sessions = harness.Hub.Record<UpdateSessionId>();
            System.Threading.Thread.Sleep(1500);
            harness.Hub.Publish(new StopRefreshingFritzBoxData(false));

            // No polling at all (0 or 1) and a count far above one poll per tick both fall outside
            // 2 to 7.
            Assert.InRange(sessions.Count, 2, 7);
        }

        /// <summary>
        /// Each firmware string selects the harness router's firmware; the entry counts must match,
        /// so every log line has to be parsed, and a failed login, a success and a new Wi-Fi device
        /// must be recognised in every family.
        /// </summary>
        [Theory]
        [InlineData("7.29")]
        [InlineData("7.57")]
        [InlineData("8.02")]
        public void EventLogOfEachFirmwareFamily(string firmware)
        {
            using var harness = new RouterHarness(firmware);
            harness.LogInAndPoll();

            var entries = harness.Data.LogEntries;
            Assert.Equal(harness.Router.Data.Log.Count, entries.Count);
            Assert.Contains(entries, x => LogTypeHelper.IsFailedLogin(x.LogType) && x.IPAddress == "203.0.113.77");
            Assert.Contains(entries, x => LogTypeHelper.IsSuccessfulLogin(x.LogType));
            // A new Wi-Fi device entry must carry a parsed MAC address, not LogHelper.EmptyValue.
            Assert.Contains(entries, x => LogTypeHelper.IsNewWifiDeviceDetectedEvent(x.LogType) && x.MacAddress != LogHelper.EmptyValue);
        }
    }
}

namespace RouterGuard.Tests
{
    using PS.FritzBox.API;
    using RouterGuard.Model.Storage;
    using RouterGuard.Services;
    using RouterGuard.ViewModel.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Data jobs after a login: each test polls once through LogInAndPoll, then drives a job
    /// through the hub or the data service and checks the harness router's stored data.
    /// </summary>
    [Collection("Router")]
    public class RouterDataJobTests
    {
        [Fact]
        public void FindTheRouterFromItsSearchAnswer()
        {
            using var harness = new RouterHarness("7.57");
            // An ephemeral loopback port with a 5 s receive timeout, so a missing answer makes the
            // test fail instead of hang.
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var broadcast = UpnpBroadcast.CreateIpV4Broadcast();
            udp.Client.ReceiveTimeout = 5000;
            // The SSDP search is sent straight to the harness's SSDP port, not broadcast.
            udp.Send(broadcast.Content, broadcast.ContentLength, new IPEndPoint(harness.Address, harness.Router.SsdpPort));
            IPEndPoint from = null;
            var answer = Encoding.UTF8.GetString(udp.Receive(ref from));

            // ParseResponse builds the device from the answer text and the sender's address; with
            // a null address it returns null, as the last assertion checks.
            var device = FritzBox.ParseResponse(TestSupport.Log, from.Address, answer);

            Assert.Equal(harness.Address, device.IPAddress);
            // The firmware "7.57" comes back zero-padded as "07.57".
            Assert.Equal("07.57", device.FirmwareVersion);
            Assert.Equal(harness.Router.Data.Udn, device.UDN);
            Assert.Equal($"https://{harness.Address}:{harness.Router.SecurityPort}/", device.BaseUrl);
            Assert.Null(FritzBox.ParseResponse(TestSupport.Log, null, answer));
        }

        [Fact]
        public void SecuritySettingsAreCheckedAgainstTheirRecommendations()
        {
            using var harness = new RouterHarness("7.57");
            harness.LogInAndPoll();
            // Settings form a tree; putting each parent in front of its direct children flattens
            // one level, so child types such as AccessViaHttps are found as well.
            bool AtRecommendation(SettingType type) =>
                harness.Data.Settings.SelectMany(x => x.Children.Prepend(x)).First(x => x.SettingType == type).IsSetToRecommendation();

            Assert.True(AtRecommendation(SettingType.FirewallStealthMode));
            Assert.False(AtRecommendation(SettingType.AccessViaHttps));
            Assert.False(AtRecommendation(SettingType.HttpsDefaultPort));
            Assert.True(AtRecommendation(SettingType.WifiEncryption));

            // The recorder is created after the router value changes, so only Settings refreshes
            // caused by this new request are counted.
            harness.Router.Data.Settings.StealthMode = false;
            var refreshed = harness.Hub.Record<DataRefreshed>();
            harness.Hub.Publish(new RefreshFritzBoxData());
            RouterHarness.WaitUntil(() => refreshed.Count(x => x.DataType == DataType.Settings) >= 3);
            Assert.False(AtRecommendation(SettingType.FirewallStealthMode));
        }

        [Fact]
        public void FirmwareUpdateAvailableIsNotifiedOnce()
        {
            using var harness = new RouterHarness("8.02");
            var notifications = harness.Hub.Record<ShowNotification>();
            harness.LogInAndPoll();

            Assert.True(harness.Data.IsFirmwareUpdateAvailable);
            // Assert.Single fails on a repeat, so polling may raise the update notice only one
            // time.
            Assert.Single(notifications, x => x.NotificationType == NotificationType.FirmwareUpdateAvailable);
        }

        [Fact]
        public async Task WifiNetworksSwitchOffAndNewPassphrase()
        {
            using var harness = new RouterHarness("7.57");
            harness.LogInAndPoll();
            // Three networks are active at the start: the 2.4, 5 and guest bands.
            Assert.Equal(3, harness.Data.WifiModels.Count(x => x.IsActive));

            // ToggleWifi returns before the router changes, so the test first waits for the model
            // and then checks the router's own flag for the 5 band.
            harness.Data.ToggleWifi(DeviceConnectionType.Wifi5, false);
            RouterHarness.WaitUntil(() => !harness.Data.WifiModels.First(x => x.DeviceConnectionType == DeviceConnectionType.Wifi5).IsActive);
            Assert.False(harness.Router.Data.Wifi.Single(x => x.Band == "5").Enabled);

            // SetWifiKeyAsync reports success as a bool and must write the passphrase to the guest
            // band on the router.
            Assert.True(await harness.Data.SetWifiKeyAsync(DeviceConnectionType.GuestWifi, "NewGuestPassphrase42"));
            Assert.Equal("NewGuestPassphrase42", harness.Router.Data.Wifi.Single(x => x.Band == "guest").Passphrase);
        }

        [Fact]
        public void WifiOfAnOlderRouterWhoseThirdNetworkQueryFaultsLast()
        {
            // The fault of the third query is held back, so it is the last wifi answer.
            using var harness = new RouterHarness("7.29", line =>
            {
                if (line.Contains("wlanconfig3") && line.EndsWith("500"))
                {
                    System.Threading.Thread.Sleep(1500);
                }
            });
            // With the 5 band removed, the third configuration query faults; the models must still
            // list 2.4 and then guest, so a fault arriving late must not drop or reorder the
            // earlier answers.
            harness.Router.Data.Wifi.RemoveAll(x => x.Band == "5");
            harness.LogInAndPoll();

            Assert.Equal(new[] { DeviceConnectionType.Wifi24, DeviceConnectionType.GuestWifi }, harness.Data.WifiModels.Select(x => x.DeviceConnectionType));
        }

        [Fact]
        public async Task NetworkDevicesAndRenamingOne()
        {
            using var harness = new RouterHarness("7.57");
            harness.LogInAndPoll();
            // Renaming support is only known after polling, so it is awaited before the rename.
            RouterHarness.WaitUntil(() => harness.Data.IsRenamingSupported);
            var devices = harness.Data.NetworkDevices;

            Assert.Equal(DeviceConnectionType.Wifi24, devices.Single(x => x.Name == "Smartphone-Anna").ConnectionType);
            Assert.Equal(DeviceConnectionType.Cable, devices.Single(x => x.Name == "NAS").ConnectionType);
            Assert.False(devices.Single(x => x.Name == "NAS").IsConnected);
            // Guest devices are told apart by their connection type.
            Assert.Contains(devices, x => x.ConnectionType == DeviceConnectionType.GuestWifi && x.Mac == "5e:aa:bb:cc:dd:01");

            // A 200-character name is refused and the call returns false; the normal name that
            // follows is written to the router.
            Assert.False(await harness.Data.SetFriendlyNameByMacAsync("00:11:32:AA:BB:CC", new string('x', 200)));
            Assert.True(await harness.Data.SetFriendlyNameByMacAsync("00:11:32:AA:BB:CC", "Keller-NAS"));
            Assert.Equal("Keller-NAS", harness.Router.Data.Devices.Single(x => x.Mac == "00:11:32:AA:BB:CC").Name);
        }

        [Fact]
        public void CallListAndClearingIt()
        {
            using var harness = new RouterHarness("7.57");
            // A fax entry on port 5 with an empty Path is added before polling, so it is read
            // along with the router's other calls.
            harness.Router.Data.Calls.Add(new RouterStandIn.PhoneCall { Type = 1, Caller = "030555", Called = "98765", Port = "5", Duration = "0:01", Path = "" });
            harness.LogInAndPoll();
            Assert.Equal(harness.Router.Data.Calls.Count, harness.Data.Calls.Count);
            // Calls with a recording (port 40 here) carry a non-empty Path.
            Assert.Contains(harness.Data.Calls, x => x.Port == 40 && !string.IsNullOrEmpty(x.Path));

            // A fax entry without a recording offers no download.
            var fax = harness.Data.Calls.Single(x => x.Port == 5);
            Assert.False(new CallViewModel(TestSupport.Log, harness.Hub, new AbLanguage.Language("none"), harness.Active, fax).DownloadCommand.CanExecute(null));

            // ClearCallList empties both the app's list and the router's list.
            harness.Hub.Publish(new ClearCallList());
            RouterHarness.WaitUntil(() => harness.Data.Calls.Count == 0);
            Assert.Empty(harness.Router.Data.Calls);
        }

        [Fact]
        public void CallBarringByHandFromTheScamListAndUnblocking()
        {
            using var harness = new RouterHarness("7.57");
            var notifications = harness.Hub.Record<ShowNotification>();
            harness.LogInAndPoll();
            // Sums the contacts across all barring phone books; a book whose Contacts is null
            // counts as 0.
            int Barred() => harness.Data.BarringPhoneBooks.Sum(x => x.Contacts?.Length ?? 0);
            Assert.Equal(2, Barred());

            // The manual block raises the count from 2 to 3.
            harness.Hub.Publish(new BlockNumbers("Nervensäge", "030999888"));
            RouterHarness.WaitUntil(() => Barred() == 3);

            // Turning the scam service on and announcing AppSettingsChanged adds two numbers, from
            // 3 to 5; because the router then holds three prefixed entries, one of the two
            // starting entries already carried the prefix.
            harness.AppSettings.ScamNumberServiceActive = true;
            harness.Hub.Publish(new AppSettingsChanged());
            RouterHarness.WaitUntil(() => Barred() == 5);
            Assert.Contains(notifications, x => x.NotificationType == NotificationType.NewScamNumbersAdded);
            Assert.Equal(3, harness.Router.Data.CallBarring.Count(x => x.Name.StartsWith(Constants.ScamNumberPrefix)));
            Assert.Single(harness.Router.Data.CallBarring, x => x.Number == "01371234567");

            var manual = harness.Router.Data.CallBarring.Single(x => x.Number == "030999888");
            // Unblocking goes by the router entry's Id as a string and brings the count back to 4.
            harness.Hub.Publish(new UnblockNumbers(new[] { manual.Id.ToString() }));
            RouterHarness.WaitUntil(() => Barred() == 4);
            Assert.DoesNotContain(harness.Router.Data.CallBarring, x => x.Number == "030999888");
        }

        [Fact]
        public void RawResponsesAreStoredNewestFirstAndDeletedOnDisconnect()
        {
            using var harness = new RouterHarness("7.57");
            harness.LogInAndPoll();
            // A second endpoint reads the file for the Info call type straight from the app's
            // local data folder.
            var store = harness.Container.Resolve<CallResponseStorageService>();
            var folder = AbCommons.Helper.ApplicationPathHelper.GetApplicationLocalAppDataPath(TestSupport.AppInformation);
            var endpoint = new StorageEndpoint<List<Tuple<DateTime, object>>>(TestSupport.Log, folder, "Info.response");

            // Twelve saves against a limit of ten: the newest ("response 11") comes first and
            // "response 2" comes last, so responses 0 and 1 were dropped.
            for (var i = 0; i < 12; i++)
            {
                store.SaveResponse(DataCallType.Info, "response " + i);
            }

            var stored = endpoint.Read();
            Assert.Equal(10, stored.Count);
            Assert.Equal("response 11", stored[0].Item2.ToString());
            Assert.Equal("response 2", stored[9].Item2.ToString());

            // Disconnect deletes every .response file, and later saves return false.
            harness.Hub.Publish(new Disconnect(harness.Device.UDN));
            Assert.Empty(System.IO.Directory.GetFiles(folder, "*.response"));
            Assert.False(store.SaveResponse(DataCallType.Info, "after disconnect"));
        }
    }
}
