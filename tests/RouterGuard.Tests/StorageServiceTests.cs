using AbCommons.Helper;
using Easy.MessageHub;
using RouterGuard.Helper;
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
            var udn = "uuid:" + Guid.NewGuid();
            var hub = new MessageHub();
            var storage = TestSupport.CreateStorageService(hub);
            var ready = hub.Record<StorageReady>();

            hub.Publish(new Connect(udn, new List<IPAddress> { IPAddress.Parse("192.168.178.20") }));
            storage.SetIgnoredSetting(SettingType.FirewallStealthMode, true);

            Assert.Single(ready);
            Assert.True(File.Exists(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(TestSupport.AppInformation), udn + ".json")));
            Assert.True(storage.GetIgnoredSetting(SettingType.FirewallStealthMode, skipCache: true));

            var otherHub = new MessageHub();
            var reopened = TestSupport.CreateStorageService(otherHub);
            otherHub.Publish(new Connect(udn, new List<IPAddress>()));
            Assert.True(reopened.GetIgnoredSetting(SettingType.FirewallStealthMode));
            Assert.False(reopened.GetIgnoredSetting(SettingType.AccessViaFtps));

            otherHub.Publish(new Connect("uuid:" + Guid.NewGuid(), new List<IPAddress>()));
            Assert.False(reopened.GetIgnoredSetting(SettingType.FirewallStealthMode, skipCache: true));
        }

        [Fact]
        public void BadJsonGivesNoResponse()
        {
            Assert.Null(ResponseHelper.ProcessResponse(TestSupport.Log, "{\"pid\":", typeof(LogResponse_7_50)));
            Assert.Null(ResponseHelper.ProcessResponse(TestSupport.Log, "{\"data\":{}}", typeof(LogResponse_7_50)));
        }
    }
}
