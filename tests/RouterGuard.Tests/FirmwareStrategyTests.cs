/*
 * Tests RouterGuard's firmware strategies against sample responses. It covers which strategy
 * FirmwareStrategyFactory picks for a version and how each family parses its event log. It also
 * covers how the Show model reads its "4" key and which setting each family checks first. Every
 * test builds a fresh strategy through Strategy with the shared test log and storage service.
 */
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.FirmwareStrategy_7_10;
using RouterGuard.Model.FirmwareStrategy_7_50;
using RouterGuard.Model.FirmwareStrategy_8_00;
using RouterGuard.Model.HTTP;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Xunit;

namespace RouterGuard.Tests
{
    public class FirmwareStrategyTests
    {
        /// <summary>
        /// The factory's last argument is passed as null in every test.
        /// </summary>
        private static IFirmwareStrategy Strategy(double? version) =>
            FirmwareStrategyFactory.GetFirmwareStrategy(version, TestSupport.Log, TestSupport.CreateStorageService(), null);

        /// <summary>
        /// These cases pin both family boundaries from both sides: 7.38 against 7.39, and 8.01
        /// against 8.02. A missing version falls back to the 7.10 strategy.
        /// </summary>
        [Theory]
        [InlineData(8.02, nameof(FirmwareStrategy_8_00))]
        [InlineData(8.01, nameof(FirmwareStrategy_7_50))]
        [InlineData(7.39, nameof(FirmwareStrategy_7_50))]
        [InlineData(7.38, nameof(FirmwareStrategy_7_10))]
        [InlineData(null, nameof(FirmwareStrategy_7_10))]
        public void FirmwareVersionPicksStrategy(double? version, string expected)
        {
            Assert.Equal(expected, Strategy(version).GetType().Name);
        }

        [Fact]
        public void Strategy_7_10_ParsesLogArraysAndWlanFlag()
        {
            // Each entry is a six-string array; id "9999" is the second entry's log type, and the
            // IP and MAC addresses appear only inside the message text.
            var response = """
                {"pid":"log","sid":"1","hide":{},"data":{"wlan":true,"log":[
                 ["05.03.24","13:45:10","Anmeldung der Benutzerin admin an der FRITZ!Box-Benutzeroberfläche von IP-Adresse 192.168.178.20.","500","1","help"],
                 ["05.03.24","13:46:00","WLAN-Gerät neu angemeldet (2,4 GHz), 130 Mbit/s, laptop, IP 192.168.178.30, MAC 0A:1B:2C:3D:4E:5F.","9999","1","help"]]}}
                """;
            var strategy = Strategy(7.10);

            Assert.True(strategy.IsValidLogResponse(response));
            var (entries, wlan) = strategy.ProcessLogResponse(response, null);

            Assert.True(wlan);
            Assert.Equal(2, entries.Count);
            Assert.Equal(LogType.Login, entries[0].LogType);
            // The two-digit year "24" in dd.MM.yy must come out as 2024.
            Assert.Equal(new DateTime(2024, 3, 5, 13, 45, 10), entries[0].DateTime);
            Assert.Equal("192.168.178.20", entries[0].IPAddress);
            // An id that is probably not a named LogType member still keeps its number through the
            // cast.
            Assert.Equal(9999, (int)entries[1].LogType);
            Assert.Equal("0A:1B:2C:3D:4E:5F", entries[1].MacAddress);
        }

        [Fact]
        public void Strategy_7_50_ParsesLogObjects()
        {
            var response = """
                {"pid":"log","sid":"1","hide":{},"data":{"wlan":false,"log":[
                 {"date":"06.03.24","time":"08:00:00","msg":"Anmeldung an der FRITZ!Box fehlgeschlagen (IP 203.0.113.5).","id":505,"group":"sys","helplink":"","nohelp":1}]}}
                """;
            var (entries, wlan) = Strategy(7.50).ProcessLogResponse(response, null);

            Assert.False(wlan);
            var entry = Assert.Single(entries);
            Assert.Equal(LogType.LoginFailed, entry.LogType);
            Assert.Equal("203.0.113.5", entry.IPAddress);
        }

        [Fact]
        public void Strategy_8_00_ParsesDeviceLogXmlAndRejectsOtherText()
        {
            var response = "<DeviceLog><Event><id>759</id><group>wlan</group><date>07.03.24</date><time>21:00:01</time>" +
                           "<msg>WLAN-Gast neu angemeldet, MAC AA:BB:CC:DD:EE:FF.</msg></Event></DeviceLog>";
            var strategy = Strategy(8.02);

            // The device-log strategy must refuse JSON as a log response.
            Assert.False(strategy.IsValidLogResponse("{\"no\":\"xml\"}"));
            Assert.True(strategy.IsValidLogResponse(response));
            var (entries, wlan) = strategy.ProcessLogResponse(response, null);

            // The XML device log carries no Wi-Fi logging flag, so the flag comes back as null
            // rather than false.
            Assert.Null(wlan);
            Assert.Equal(LogType.WifiGuestNewDeviceRegistered, Assert.Single(entries).LogType);
        }

        private class FourList
        {
            /// <summary>
            /// With this converter, the array property also accepts a single object; the test below
            /// checks Show's "4" key as an object and this array as a list.
            /// </summary>
            [JsonConverter(typeof(SingleObjectOrArrayJsonConverter<Four[]>))]
            public Four[] Four { get; set; }
        }

        [Fact]
        public void ShowKeyIsReadFromAnObjectOrAnArray()
        {
            Assert.True(JsonSerializer.Deserialize<Show>("{\"4\":{\"has_wpa3_support\":true}}").Four.HasWPA3Support);
            Assert.True(JsonSerializer.Deserialize<FourList>("{\"Four\":[{\"has_wpa3_support\":true}]}").Four.Single().HasWPA3Support);
        }

        [Fact]
        public void UnparsableLogGivesNoEntries()
        {
            // A response without data gives null entries and a false flag, not an exception.
            var (entries, wlan) = Strategy(7.50).ProcessLogResponse("{\"pid\":\"log\"}", null);

            Assert.Null(entries);
            Assert.False(wlan);
        }

        [Fact]
        public void EachFirmwareFamilyChecksItsOwnEncryptionSettingFirst()
        {
            Assert.IsType<WifiEncryptionSetting_7_10>(Strategy(7.10).GetSettings().First());
            Assert.IsType<WifiEncryptionSetting_7_50>(Strategy(7.50).GetSettings().First());
            // The 7.50 and 8.05 strategies must offer the same setting types in the same order.
            Assert.Equal(Strategy(7.50).GetSettings().Select(x => x.SettingType), Strategy(8.05).GetSettings().Select(x => x.SettingType));
        }
    }
}
