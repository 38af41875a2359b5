/*
 * Builds the fixed set of router settings and maps setting types to the data call used to access
 * them.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Settings;
using RouterGuard.Services;
using System;
using System.Collections.Generic;

namespace RouterGuard.Helper
{
    public static class SettingHelper
    {
        /// <summary>
        /// Supports only FirmwareAutoUpdateMode, which maps to UserInterfaceClient. Every other
        /// SettingType throws NotSupportedException, so callers must pass only that type.
        /// </summary>
        public static DataCallType GetDataCallType(SettingType settingType)
        {
            if (settingType == SettingType.FirmwareAutoUpdateMode)
            {
                return DataCallType.UserInterfaceClient;
            }
            else
            {
                throw new NotSupportedException($"Unsupported SettingType provided ({settingType})");
            }
        }

        /// <summary>
        /// Creates six top-level settings, all sharing the same log and storageService. FTPS and
        /// HTTPS access each get a default-port setting as their single child, so eight setting
        /// objects exist in total.
        /// </summary>
        public static List<ISetting> CreateSettings(IAbLog log, StorageService storageService)
        {
            var settings = new List<ISetting>();

            var accessViaFtpsSetting = new AccessViaFtpsSetting(log, storageService);
            accessViaFtpsSetting.Children.Add(new FtpsDefaultPortSetting(log, storageService));
            settings.Add(accessViaFtpsSetting);

            var accessViaHttpsSetting = new AccessViaHttpsSetting(log, storageService);
            accessViaHttpsSetting.Children.Add(new HttpsDefaultPortSetting(log, storageService));
            settings.Add(accessViaHttpsSetting);

            settings.Add(new FirewallStealthModeSetting(log, storageService));
            settings.Add(new FirmwareAutoUpdateModeSetting(log, storageService));
            settings.Add(new SecondFactorAuthenticationSetting(log, storageService));
            settings.Add(new WifiRestrictedToKnownDevicesSetting(log, storageService));

            return settings;
        }
    }
}
