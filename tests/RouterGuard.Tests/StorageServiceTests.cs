/*
 * Tests StorageService's per-router storage with a bare MessageHub and no router. A Connect
 * message picks the router's file by its UDN, and values set afterwards go to that file. A new
 * service on a new hub shows that the data survives in the file, and connecting to another UDN
 * shows that nothing carries over between routers. Random UDNs keep each run separate in the
 * shared app data folder. ResponseHelper's handling of bad JSON is checked at the end.
 */
using AbCommons.Helper;
using Easy.MessageHub;
using RouterGuard.Helper;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.FirmwareStrategy_7_50;
using RouterGuard.Model.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xunit;

namespace RouterGuard.Tests
{
    public class StorageServiceTests
    {
        [Fact]
        public void IgnoredSettingIsKeptInTheRoutersOwnFile()
        {
            // A fresh UDN on each run means no file exists yet, so the first Connect creates it.
            var udn = "uuid:" + Guid.NewGuid();
            var hub = new MessageHub();
            var storage = TestSupport.CreateStorageService(hub);
            var ready = hub.Record<StorageReady>();

            hub.Publish(new Connect(udn, new List<IPAddress> { IPAddress.Parse("192.168.178.20") }));
            storage.SetIgnoredSetting(SettingType.FirewallStealthMode, true);

            // Exactly one StorageReady shows that the Connect was handled before the setting was
            // written.
            Assert.Single(ready);
            Assert.True(File.Exists(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(TestSupport.AppInformation), udn + ".json")));
            Assert.True(storage.GetIgnoredSetting(SettingType.FirewallStealthMode, skipCache: true));

            var otherHub = new MessageHub();
            var reopened = TestSupport.CreateStorageService(otherHub);
            otherHub.Publish(new Connect(udn, new List<IPAddress>()));
            Assert.True(reopened.GetIgnoredSetting(SettingType.FirewallStealthMode));
            Assert.False(reopened.GetIgnoredSetting(SettingType.AccessViaFtps));

            // Switching to another UDN must give false both with and without skipCache, so the
            // cached value from the previous router is not kept.
            otherHub.Publish(new Connect("uuid:" + Guid.NewGuid(), new List<IPAddress>()));
            Assert.False(reopened.GetIgnoredSetting(SettingType.FirewallStealthMode, skipCache: true));
            Assert.False(reopened.GetIgnoredSetting(SettingType.FirewallStealthMode));
        }

        [Fact]
        public void IgnoredDevicesNotificationsAndOwnAddressesArePerRouter()
        {
            var hub = new MessageHub();
            var storage = TestSupport.CreateStorageService(hub);
            var ownAddress = IPAddress.Parse("192.168.178.21");
            // The addresses sent with Connect are the ones later treated as this machine's own
            // addresses.
            hub.Publish(new Connect("uuid:" + Guid.NewGuid(), new List<IPAddress> { ownAddress }));

            hub.Publish(new IgnoreDevice(new NetworkDevice { Mac = "aa:bb:cc:dd:ee:ff", Name = "TV" }, true));
            hub.Publish(new IgnoreNotification(NotificationType.SuccessfulLogin, true));
            var notification = new NotificationModel(NotificationType.FailedLogin) { Guid = Guid.NewGuid(), DateTime = DateTime.Now };
            storage.AddNotificationModel(notification);
            notification.IsRead = true;
            // NotificationRead, sent after IsRead is set, writes the flag into the stored model.
            hub.Publish(new NotificationRead(notification));

            Assert.True(storage.GetIgnoredDevice("aa:bb:cc:dd:ee:ff", skipCache: true));
            Assert.True(storage.GetIgnoredNotification(NotificationType.SuccessfulLogin, skipCache: true));
            Assert.True(Assert.Single(storage.GetNotificationModels(true)).IsRead);
            // An entry one minute after the connect, from an own address, is recognised as the
            // machine's own.
            var ownLogin = new LogEntryModel_7_50 { IPAddress = "192.168.178.21", DateTime = DateTime.Now.AddMinutes(1) };
            Assert.True(storage.IsLogEntryFromOwnIPAddress(ownLogin));

            // UpdateIPHistory ends the running history entry (IsRunning is false afterwards), so
            // an entry an hour later no longer matches an own address.
            hub.Publish(new UpdateIPHistory(new List<IPAddress> { ownAddress }, new List<IPAddress>(), DateTime.Now));
            ownLogin.DateTime = DateTime.Now.AddHours(1);
            Assert.False(storage.IsLogEntryFromOwnIPAddress(ownLogin));
            Assert.False(Assert.Single(storage.GetIPHistories(true)).IsRunning);
        }

        [Fact]
        public void BadJsonGivesNoResponse()
        {
            // Truncated JSON and JSON without the expected content both yield null rather than a
            // response object.
            Assert.Null(ResponseHelper.ProcessResponse(TestSupport.Log, "{\"pid\":", typeof(LogResponse_7_50)));
            Assert.Null(ResponseHelper.ProcessResponse(TestSupport.Log, "{\"data\":{}}", typeof(LogResponse_7_50)));
        }
    }
}
