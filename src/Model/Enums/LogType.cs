/*
 * Maps named log entry kinds to fixed integer codes, so a code read as a number can be cast
 * straight to a member. The values are explicit and sparse, with wide gaps, so reordering or
 * inserting members does not shift any existing code. Casting a code that is not listed yields an
 * unnamed value rather than Unknown, so such a value reaches no named case in a switch over this
 * enum.
 */
namespace RouterGuard.Model.Enums
{
    public enum LogType
    {
        /// <summary>
        /// Zero is the default of any LogType field or variable, so an uninitialized value reads as
        /// Unknown; no other listed member is zero.
        /// </summary>
        Unknown = 0,
        InetConnectionEstablished = 24,
        InetConnectionDisconnectedForced = 85,
        WifiRegFailedUnsupportedAlgo = 95,
        WifiRegFailedIllegalMacAddress = 98,
        WifiRegFailedIncompatible = 100,
        WifiRegFailedAuthFailed = 101,
        VpnConnectionEstablished = 120,
        VpnConnectionDisconnected = 121,
        VpnError = 122,
        ErrorReportSent = 232,
        FirmwareUpdatedByProvider = 331,
        SettingsTransmittedByProvider = 332,
        WifiEnabledViaUI = 408,
        WifiDisabledViaUI = 409,
        WifiDeviceRegistered = 418,
        /// <summary>
        /// Members with a trailing 2 carry their own distinct codes and are not aliases of the
        /// similarly named members above, so comparing against one never matches the other.
        /// </summary>
        WifiRegFailedIllegalMacAddress2 = 428,
        WifiRegFailedIncompatible2 = 430,
        WifiAuthSuccessful = 434,
        WifiAuthUnsuccessful = 435,
        WifiGuestAccessEnabled = 443,
        WifiGuestAccessDisabled = 444,
        WifiDeviceRegistered24GHz = 445,
        HttpsRemoteAccess = 450,
        Login = 500,
        LoginWrongPassword = 501,
        SettingsChangedOnUI = 502,
        LoginWrongSessionId = 503,
        LoginUser = 504,
        LoginFailed = 505,
        LoginUserApp = 506,
        LoginUserAppWrongPassword = 508,
        LoginAppWrongPassword = 511,
        LoginApp = 512,
        ComputerBlockedMismatchedMacAddress = 520,
        MyFritzAuthFailed = 533,
        LoginFtpUser = 580,
        LoginFtpUserWrongCredentials = 581,
        LoginSmbUser = 582,
        LoginSmbUserWrongCredentials = 583,
        LoginFtpApp = 584,
        WifiDeviceDeregistered24GHz = 602,
        WifiEnabledViaUI2 = 640,
        WifiDisabledViaUI2 = 641,
        WifiDeviceRegisteredReactivatingPower = 659,
        WifiNoMoreDevicesReducingPower = 660,
        WifiConnectionFailedAuthError = 688,
        WifiRegFailedBlockedMacAddress = 689,
        WifiRegFailedUnsupportedAuth = 690,
        WifiConnectionFailed = 692,
        WifiRegFailedIllegalMacAddressConn = 693,
        WifiRegFailedIncompatibleConn = 695,
        WifiRegFailedAccessCheckFailed = 696,
        WifiDeviceRegistered2 = 697,
        WifiDeviceRegistrationInvalidWifiKey = 705,
        WifiGuestRegFailedInvalidKey = 706,
        WifiNewDeviceRegistered = 709,
        WifiRepeaterConnectionFailed = 721,
        WifiDeviceConnected = 748,
        WifiGuestDeviceRegistered = 749,
        WifiDeviceDisconnectedOwn = 752,
        WifiDeviceDisconnected = 754,
        WifiDeviceReconnected = 756,
        WifiNewDeviceRegistered2 = 758,
        WifiGuestNewDeviceRegistered = 759,
        WifiRepeaterConnected = 761,
        WifiStrongInterference = 765,
        WifiAuthUnsuccessfulMultiWPS = 767,
        WifiConnectionFailedPmf = 782,
        WifiRadarCheck = 786,
        WifiRepeaterDisconnected = 789,
        WifiRadarDetected = 790,
        WifiDisturbanceDetected = 791,
        WifiDeviceReconnectedAsPlanned = 793,
        /// <summary>
        /// Codes jump from the hundreds into the thousands here; members are listed in ascending
        /// numeric order throughout the enum.
        /// </summary>
        WrongPassword = 1017,
        PortShareAdded = 2018,
        PortShareRemoved = 2019,
        ExposedHostAdded = 2062,
        ExposedHostRemoved = 2063,
        PortRangeShareAdded = 2064,
        PortRangeShareRemoved = 2065,
        IndepPortShareAdded = 2066,
        IndepPortShareRemoved = 2067,
        ClientConnected = 2343,
        InetAccessHttpsEnabled = 2347,
        InetAccessUserGranted = 2348,
        ResetToFactorySettings = 2354,
        InetAccessHttpsPortChanged2 = 2359,
        InetAccessAppGranted2 = 2360,
        InetAccessFtpEnabled = 2362,
        InetAccessHttpsPortChanged = 2388,
        InetAccessAppGranted = 2391,
        InetAccessAppGrantedViaHomeNet = 2392,
        InetAccessAppGrantedByHomeNetUser = 2393,
        InetAccessAppGrantedByInetUser = 2394,
        FritzOSUpdated = 2659,
        BotnetAccessDetected = 7300,
        /// <summary>
        /// These five codes run consecutively from 10000 to 10004, so a range check from 10000 to
        /// 10004 inclusive covers exactly this group.
        /// </summary>
        LoginSmbUserWrongAuth = 10000,
        LoginSmbUserWrongSmb = 10001,
        LoginSmbUserUnknownUser = 10002,
        LoginSmbUserWrongPassword = 10003,
        LoginSmbUserNoPermission = 10004,
        /// <summary>
        /// The largest code, 30005, fits easily in the default int underlying type, and C# allows
        /// the trailing comma after the last member.
        /// </summary>
        WifiDeviceConnected2 = 30005,
    }
}
