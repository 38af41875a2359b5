using System;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Services;
using AbLog.Commons.Interfaces;

namespace RouterGuard.Model.Settings
{
    /// <summary>
    /// A setting whose value is a string read from the first data path; only the Wi-Fi encryption
    /// type has its own acceptance rule here, the others pass only when empty.
    /// </summary>
    public class StringJsonSetting : SettingBase
    {
        protected readonly StorageService _storageService;

        public string FallbackValue { get; }
        
        /// <summary>
        /// Takes several data paths, but Refresh reads only DataPaths[0]; any further entries are
        /// never read.
        /// </summary>
        protected StringJsonSetting(IAbLog log, StorageService storageService, DataCallType dataCallType, SettingType settingType, string uiLocation, string[] dataPaths, string fallbackValue)
            : base(log, dataCallType, settingType, uiLocation, dataPaths)
        {
            _storageService = storageService;
            // String settings show a value rather than an on/off switch, so no toggle is offered.
            HasToggle = false;
            FallbackValue = fallbackValue;
        }

        protected StringJsonSetting(IAbLog log, StorageService storageService, DataCallType dataCallType, SettingType settingType, string uiLocation, string dataPath, string fallbackValue)
            : base(log, dataCallType, settingType, uiLocation, dataPath)
        {
            _storageService = storageService;
            HasToggle = false;
            FallbackValue = fallbackValue;
        }

        /// <summary>
        /// A null payload leaves the previous StringValue as it was; read errors are logged and
        /// swallowed, so the old value also stays.
        /// </summary>
        public override void Refresh(JsonData data)
        {
            try
            {
                if (data == null)
                {
                    _log.Warn($"Empty data for DataCallType '{DataCallType}' -> SettingType '{SettingType}'");
                    return;
                }

                // the information if a setting is actually availabe is stored in another setting, e.g. some routers don't support SmartHomeDevices.
                if (IsAvailable)
                    StringValue = data.ReadStringSetting(DataPaths[0], FallbackValue);
            }
            catch (Exception e)
            {
                _log.Error($"Error while refreshing value for DataCallType '{DataCallType}' -> SettingType '{SettingType}'", e);
            }
        }

        /// <summary>
        /// String settings are filled only from JSON, so a plain object payload is rejected.
        /// </summary>
        public override void Refresh(object data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Until the first successful Refresh, StringValue is null, which passes the general rule
        /// and fails the Wi-Fi encryption rule.
        /// </summary>
        public override bool IsSetToRecommendation()
        { 
            // For encryption the logic is inverted: an empty value means no encryption and fails.
            if (SettingType == SettingType.WifiEncryption)
            {
                // if the value of the wifi encryption is neither empty nor "NONE", then the wifi encryption should be accepted.
                return !string.IsNullOrWhiteSpace(StringValue) && StringValue?.Equals("NONE") == false;
            }

            // if the value is NOT empty, then it violates recommendation, otherwise it is ACCEPTED
            return string.IsNullOrWhiteSpace(StringValue);
        }

        public override bool IsSettingIgnored()
        {
            // The second argument is skipCache: false reads the cached list, not the file.
            return _storageService.GetIgnoredSetting(SettingType, false);
        }

        public override void IgnoreSetting(bool trigger)
        {
            _storageService.SetIgnoredSetting(SettingType, trigger);
        }

        protected override string GetUIValue()
        {
            return StringValue;
        }
    }

    /// <summary>
    /// A setting whose value is an int, compared against the stored recommendation for its setting
    /// type.
    /// </summary>
    public class IntSetting : SettingBase
    {
        private readonly StorageService _storageService;
        
        public int FallbackValue { get; }

        protected IntSetting(IAbLog log, StorageService storageService, DataCallType dataCallType, SettingType settingType, string uiLocation, string[] dataPaths, int fallbackValue)
            : base(log, dataCallType, settingType, uiLocation, dataPaths)
        {
            _storageService = storageService;
            HasToggle = false;
            FallbackValue = fallbackValue;
        }

        protected IntSetting(IAbLog log, StorageService storageService, DataCallType dataCallType, SettingType settingType, string uiLocation, string dataPath, int fallbackValue)
            : base(log, dataCallType, settingType, uiLocation, dataPath)
        {
            _storageService = storageService;
            HasToggle = false;
            FallbackValue = fallbackValue;
        }

        /// <summary>
        /// A null payload or a read error leaves IntValue unchanged.
        /// </summary>
        public override void Refresh(JsonData data)
        {
            try
            {
                if (data == null)
                {
                    _log.Warn($"Empty data for DataCallType '{DataCallType}' -> SettingType '{SettingType}'");
                    return;
                }

                // the information if a setting is actually availabe is stored in another setting, e.g. some routers don't support SmartHomeDevices.
                if (IsAvailable)
                    IntValue = data.ReadIntSetting(DataPaths[0], FallbackValue);
            }
            catch (Exception e)
            {
                _log.Error($"Error while refreshing value for DataCallType '{DataCallType}' -> SettingType '{SettingType}'", e);
            }
        }

        /// <summary>
        /// The unboxing cast to int throws for a boxed long or short, and that exception is caught
        /// and logged, so the old value stays.
        /// </summary>
        public override void Refresh(object data)
        {
            try
            {
                if (data == null)
                {
                    _log?.Warn($"Empty data for DataCallType '{DataCallType}' -> SettingType '{SettingType}'");
                    return;
                }

                // the information if a setting is actually availabe is stored in another setting, e.g. some routers don't support SmartHomeDevices.
                if (IsAvailable)
                    IntValue = (int)data;
            }
            catch (Exception e)
            {
                _log?.Error($"Error while refreshing value for DataCallType '{DataCallType}' -> SettingType '{SettingType}'", e);
            }
        }

        /// <summary>
        /// The recommendation is looked up on every call, so a changed stored default takes effect
        /// without a new Refresh.
        /// </summary>
        public override bool IsSetToRecommendation()
        {
            // if the value is equal to the recommended value, then it follows the recommendation
            return IntValue == _storageService.GetDefaultIntRecommendation(SettingType);
        }

        public override bool IsSettingIgnored()
        {
            return _storageService.GetIgnoredSetting(SettingType, false);
        }

        public override void IgnoreSetting(bool trigger)
        {
            _storageService.SetIgnoredSetting(SettingType, trigger);
        }

        protected override string GetUIValue()
        {
            // Example: a value of 2 is shown as "2".
            return IntValue.ToString();
        }
    }

    /// <summary>
    /// The specific setting if the Wifi is restricted to known devices.
    /// </summary>
    internal class WifiRestrictedToKnownDevicesSetting : BoolSetting
    {
        internal WifiRestrictedToKnownDevicesSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.WifiRestrictedToKnownDevices, "wKey", "data.wlan.access.macFilter", false)
        {
        }
    }

    /// <summary>
    /// The specific setting if an auto firmware update is enabled.
    /// </summary>
    internal class FirmwareAutoUpdateModeSetting : IntSetting
    {
        /// <summary>
        /// Passing default(string) picks the single-path constructor, which gives DataPaths = {
        /// null }; this setting is filled through Refresh(object) instead.
        /// </summary>
        internal FirmwareAutoUpdateModeSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.UserInterfaceClient, SettingType.FirmwareAutoUpdateMode, "autoUp", default(string), 2)
        {
        }
    }

    /// <summary>
    /// The specific setting of the default FTPs port.
    /// </summary>
    internal class FtpsDefaultPortSetting : StringJsonSetting
    {
        /// <summary>
        /// "-" is used when the router reports no FTP forwarding, and it passes the port check
        /// below.
        /// </summary>
        internal FtpsDefaultPortSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.FtpsDefaultPort, "remoteHttps", "data.vcs[0].services[description=FTP].externPort", "-")
        {
        }

        public override bool IsSetToRecommendation()
        {
            // if the value is the Ftps default port, then it violates recommendation
            return !"21".Equals(StringValue, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The specific setting of the default https port.
    /// </summary>
    internal class HttpsDefaultPortSetting : StringJsonSetting
    {
        internal HttpsDefaultPortSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.HttpsDefaultPort, "remoteHttps", "data.vcs[0].services[type=HTTPS].externPort", "-")
        {
        }

        public override bool IsSetToRecommendation()
        {
            // if the value is the Http/Https default port, then it violates recommendation
            return !"443".Equals(StringValue, StringComparison.OrdinalIgnoreCase);
        }
    }


    /// <summary>
    /// The specific setting if an one click log in via remote MyFritz net access for a Webinterface service Https is enabled.
    /// </summary>
    internal class AccessViaHttpsSetting : BoolSetting
    {
        internal AccessViaHttpsSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.AccessViaHttps, "remoteHttps", "data.vcs[0].services[type=HTTPS].type", false)
        {
        }

        /// <summary>
        /// Unlike the base setting, this one works out its own availability and passes it on to its
        /// children.
        /// </summary>
        public override void Refresh(JsonData data)
        {
            try
            {
                if (data == null)
                {
                    _log.Warn($"Empty data for DataCallType '{DataCallType}' -> SettingType '{SettingType}'");
                    return;
                }

                // the information if a setting is actually availabe is stored in another setting, e.g. some routers don't support SmartHomeDevices.
                IsAvailable = data.ReadBoolSetting("data.vcs[0].visible", false);
                // If the remote access block is not visible, BoolValue keeps its last value, but
                // the setting and its children are marked unavailable.
                if (IsAvailable)
                    BoolValue = data.SettingExists(DataPaths[0], FallbackValue);

                // Setting the availability state of the children.
                Children.ForEach(child => child.IsAvailable = IsAvailable);
            }
            catch (Exception e)
            {
                _log.Error($"Error while refreshing value for DataCallType '{DataCallType}' -> SettingType '{SettingType}'", e);
            }
        }
    }

    /// <summary>
    /// The specific setting if an one click log in via remote MyFritz net access for a Webinterface service FTPS is enabled.
    /// </summary>
    internal class AccessViaFtpsSetting : BoolSetting
    {
        internal AccessViaFtpsSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.AccessViaFtps, "remoteHttps", "data.vcs[0].services[description=FTP].description", false)
        {
        }

        public override void Refresh(JsonData data)
        {
            try
            {
                if (data == null)
                {
                    _log.Warn($"Empty data for DataCallType '{DataCallType}' -> SettingType '{SettingType}'");
                    return;
                }

                // the information if a setting is actually availabe is stored in another setting, e.g. some routers don't support SmartHomeDevices.
                IsAvailable = data.ReadBoolSetting("data.vcs[0].visible", false);
                // Same rule as for HTTPS: the presence of a non-blank FTP description counts as
                // enabled.
                if (IsAvailable)
                    BoolValue = data.SettingExists(DataPaths[0], FallbackValue);

                // Setting the availability state of the children.
                Children.ForEach(child => child.IsAvailable = IsAvailable);
            }
            catch (Exception e)
            {
                _log.Error($"Error while refreshing value for DataCallType '{DataCallType}' -> SettingType '{SettingType}'", e);
            }
        }
    }

    /// <summary>
    /// The specific setting if the FirewallStealthMode is enabled.
    /// </summary>
    internal class FirewallStealthModeSetting : BoolSetting
    {
        internal FirewallStealthModeSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.FirewallStealthMode, "trafapp", "data.vcs[0].filters.stealthMode", false)
        {
        }
    }

    /// <summary>
    /// The specific setting for the second factor authentication.
    /// </summary>
    internal class SecondFactorAuthenticationSetting : BoolSetting
    {
        /// <summary>
        /// Falls back to true, so a missing two-factor entry reads as enabled.
        /// </summary>
        internal SecondFactorAuthenticationSetting(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.SecondFactorAuthentication, "mUser", "data.pwd.twoFactor", true)
        {
        }
    }

}
