/*
 * Classifies router log event ids, given as numbers or numeric text, by checking them against
 * fixed LogType arrays built once when the class is first used. The same arrays back the per-entry
 * predicates and the lists returned for each preset filter, so editing an array changes both at
 * once. The Wi-Fi preset is taken from enum member names, not listed by hand. The catch-all preset
 * is computed as every type outside the four arrays that IsMappedEventID checks.
 */
using RouterGuard.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RouterGuard.Helper
{
    /// <summary>
    /// Sorts router log event ids into the categories the monitor and the log filters work with.
    /// Known means a named LogType; mapped means the type belongs to one of the preset categories.
    /// </summary>
    public static class LogTypeHelper
    {
        private static readonly LogType[] _successfulLogins =
        [
            LogType.Login, LogType.LoginUser, LogType.LoginUserApp, LogType.LoginApp,
            LogType.LoginFtpUser, LogType.LoginSmbUser, LogType.LoginFtpApp
        ];

        private static readonly LogType[] _failedLogins =
        [
            LogType.LoginWrongPassword, LogType.LoginWrongSessionId, LogType.LoginFailed,
            LogType.LoginUserAppWrongPassword, LogType.LoginAppWrongPassword, LogType.MyFritzAuthFailed,
            LogType.LoginFtpUserWrongCredentials, LogType.LoginSmbUserWrongCredentials, LogType.WrongPassword,
            LogType.LoginSmbUserWrongAuth, LogType.LoginSmbUserWrongSmb, LogType.LoginSmbUserUnknownUser,
            LogType.LoginSmbUserWrongPassword, LogType.LoginSmbUserNoPermission
        ];

        private static readonly LogType[] _newWifiDevices =
        [
            LogType.WifiNewDeviceRegistered, LogType.WifiNewDeviceRegistered2, LogType.WifiGuestNewDeviceRegistered
        ];

        /// <summary>
        /// WifiGuestNewDeviceRegistered is also in _newWifiDevices, so a new guest device counts as
        /// both new and guest.
        /// </summary>
        private static readonly LogType[] _guestWifiDevices =
        [
            LogType.WifiGuestDeviceRegistered, LogType.WifiGuestNewDeviceRegistered
        ];

        /// <summary>
        /// Static initializers run in text order, so this must stay below the two arrays it
        /// spreads; placed above them it would spread null and the type would fail to initialize.
        /// The guest-new entry arrives twice here, which Contains ignores.
        /// </summary>
        private static readonly LogType[] _wifiDevicesDetected =
        [
            LogType.WifiDeviceRegistered, LogType.WifiDeviceRegistered24GHz, LogType.WifiDeviceRegistered2,
            LogType.WifiDeviceRegisteredReactivatingPower, LogType.WifiDeviceConnected, LogType.WifiDeviceConnected2,
            LogType.WifiDeviceReconnected, LogType.WifiDeviceReconnectedAsPlanned, .. _newWifiDevices, .. _guestWifiDevices
        ];

        private static readonly LogType[] _allLogTypes = Enum.GetValues<LogType>();

        /// <summary>
        /// Selected by enum name: any LogType whose name starts with "Wifi" (case-sensitive) joins
        /// the Wi-Fi preset and becomes mapped without being listed. It must stay below
        /// _allLogTypes for the same ordering reason.
        /// </summary>
        private static readonly LogType[] _wifiLogTypes =
            _allLogTypes.Where(x => x.ToString().StartsWith("Wifi", StringComparison.Ordinal)).ToArray();

        public static bool IsKnownEventID(int id) => Enum.IsDefined(typeof(LogType), id);

        /// <summary>
        /// int.TryParse accepts surrounding whitespace and a sign, and returns false for null,
        /// empty or non-numeric text, which therefore counts as unknown.
        /// </summary>
        public static bool IsKnownEventID(string id) => int.TryParse(id, out var value) && IsKnownEventID(value);

        public static bool IsMappedEventID(int id)
        {
            // The cast never fails; an undefined number simply matches no array and gives false.
            var logType = (LogType)id;
            return _successfulLogins.Contains(logType) || _failedLogins.Contains(logType) ||
                   _newWifiDevices.Contains(logType) || _wifiLogTypes.Contains(logType);
        }

        public static bool IsMappedEventID(string id) => int.TryParse(id, out var value) && IsMappedEventID(value);

        /// <summary>
        /// An id without a named member keeps its number, so it can still be reported as unknown.
        /// </summary>
        public static LogType GetLogTypeFromEventID(int id) => (LogType)id;

        /// <summary>
        /// Null or non-numeric text maps to LogType.Unknown rather than to a raw number.
        /// </summary>
        public static LogType GetLogTypeFromRawEventID(string id) =>
            int.TryParse(id, out var value) ? GetLogTypeFromEventID(value) : LogType.Unknown;

        public static bool IsWifiDeviceDetectedEvent(LogType logType) => _wifiDevicesDetected.Contains(logType);

        public static bool IsGuestWifiDeviceDetectedEvent(LogType logType) => _guestWifiDevices.Contains(logType);

        public static bool IsNewWifiDeviceDetectedEvent(LogType logType) => _newWifiDevices.Contains(logType);

        public static bool IsSuccessfulLogin(LogType logType) => _successfulLogins.Contains(logType);

        public static bool IsFailedLogin(LogType logType) => _failedLogins.Contains(logType);

        /// <summary>
        /// Unknown gives every type that no other preset holds, so together the presets cover all
        /// types; All gives every type.
        /// </summary>
        public static IEnumerable<LogType> GetLogTypesForPresetFilterType(LogPresetFilterType presetFilterType)
        {
            switch (presetFilterType)
            {
                case LogPresetFilterType.SuccessfulExternalLogins:
                    return _successfulLogins;
                case LogPresetFilterType.FailedExternalLogins:
                    return _failedLogins;
                case LogPresetFilterType.NewDeviceDetected:
                    return _newWifiDevices;
                case LogPresetFilterType.Wifi:
                    return _wifiLogTypes;
                case LogPresetFilterType.All:
                    return _allLogTypes;
                default:
                    // Reached for Unknown and any other value; the query is lazy and re-runs
                    // IsMappedEventID on every enumeration.
                    return _allLogTypes.Where(x => !IsMappedEventID((int)x));
            }
        }

        /// <summary>
        /// Matches by member name, so each PresetFilterType member needs a LogPresetFilterType
        /// member of the same name, otherwise Enum.Parse throws ArgumentException.
        /// </summary>
        public static IEnumerable<LogType> GetLogTypesForPresetFilterType(PresetFilterType presetFilterType) =>
            GetLogTypesForPresetFilterType(Enum.Parse<LogPresetFilterType>(presetFilterType.ToString()));
    }
}
