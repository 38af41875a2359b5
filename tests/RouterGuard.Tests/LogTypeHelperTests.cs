/*
 * Checks the static rules of LogTypeHelper: which log types count as successful or failed logins,
 * how Wi-Fi detection events nest into guest and new-device subsets, how raw event ids are read,
 * and that the preset filters together cover the whole LogType enumeration. Each test calls the
 * helper directly and shares no state, so the tests can run in any order.
 */
using RouterGuard.Helper;
using RouterGuard.Model.Enums;
using System;
using System.Linq;
using Xunit;

namespace RouterGuard.Tests
{
    public class LogTypeHelperTests
    {
        [Fact]
        public void LoginsAreSortedIntoSuccessfulAndFailed()
        {
            // The wrong-password variant of an app login must not count as a success, even though
            // both names share the LoginUserApp prefix.
            Assert.True(LogTypeHelper.IsSuccessfulLogin(LogType.LoginUserApp));
            Assert.False(LogTypeHelper.IsSuccessfulLogin(LogType.LoginUserAppWrongPassword));
            Assert.True(LogTypeHelper.IsFailedLogin(LogType.LoginSmbUserNoPermission));
            // A plain Login entry must not be taken for a failed login.
            Assert.False(LogTypeHelper.IsFailedLogin(LogType.Login));
        }

        [Fact]
        public void NewGuestDeviceIsAWifiAndAGuestDetection()
        {
            // One guest registration event meets all three predicates, so the guest and new-device
            // checks are narrower cases of the general detection check.
            Assert.True(LogTypeHelper.IsNewWifiDeviceDetectedEvent(LogType.WifiGuestNewDeviceRegistered));
            Assert.True(LogTypeHelper.IsGuestWifiDeviceDetectedEvent(LogType.WifiGuestNewDeviceRegistered));
            Assert.True(LogTypeHelper.IsWifiDeviceDetectedEvent(LogType.WifiGuestNewDeviceRegistered));
            // Connect and disconnect events fall outside the detection predicates.
            Assert.False(LogTypeHelper.IsGuestWifiDeviceDetectedEvent(LogType.WifiDeviceConnected));
            Assert.False(LogTypeHelper.IsWifiDeviceDetectedEvent(LogType.WifiDeviceDisconnected));
        }

        [Fact]
        public void UnknownIdsKeepTheirNumberAndAreNeitherKnownNorMapped()
        {
            // A number with no enum member is cast through unchanged, so "4242" comes back as
            // (LogType)4242, while text that does not parse becomes LogType.Unknown.
            Assert.Equal(4242, (int)LogTypeHelper.GetLogTypeFromRawEventID("4242"));
            Assert.Equal(LogType.Unknown, LogTypeHelper.GetLogTypeFromRawEventID("abc"));
            // Known and mapped are separate tests: 2659 is known but has no mapping, and both the
            // string and the int overloads are used.
            Assert.False(LogTypeHelper.IsKnownEventID("4242"));
            Assert.True(LogTypeHelper.IsKnownEventID(2659));
            Assert.False(LogTypeHelper.IsMappedEventID(2659));
            Assert.True(LogTypeHelper.IsMappedEventID("501"));
        }

        [Fact]
        public void PresetsTogetherCoverEveryTypeAndAllGivesEverything()
        {
            // All is left out because it lists every type by itself; the union of the other
            // presets must then equal the enumeration, so a LogType added without a preset fails
            // here.
            var presets = Enum.GetValues<LogPresetFilterType>().Where(x => x != LogPresetFilterType.All);
            var covered = presets.SelectMany(LogTypeHelper.GetLogTypesForPresetFilterType).ToHashSet();

            Assert.True(covered.SetEquals(Enum.GetValues<LogType>()));
            // Assert.Equal compares the two sequences element by element, so All must return the
            // enum values in their declared order.
            Assert.Equal(Enum.GetValues<LogType>(), LogTypeHelper.GetLogTypesForPresetFilterType(LogPresetFilterType.All));
            Assert.DoesNotContain(LogType.Login, LogTypeHelper.GetLogTypesForPresetFilterType(LogPresetFilterType.Unknown));
            // The overload taking PresetFilterType must give the same list as the
            // LogPresetFilterType overload for Wifi.
            Assert.Equal(LogTypeHelper.GetLogTypesForPresetFilterType(LogPresetFilterType.Wifi),
                LogTypeHelper.GetLogTypesForPresetFilterType(PresetFilterType.Wifi));
        }
    }
}
