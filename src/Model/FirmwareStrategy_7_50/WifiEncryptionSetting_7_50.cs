/*
 * Defines the Wi-Fi encryption setting for this firmware by fixing the arguments that
 * StringJsonSetting receives.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Settings;
using RouterGuard.Services;
using RouterGuard.Helper;
using AbCommons.Helper;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.FirmwareStrategy_7_50
{
    public class WifiEncryptionSetting_7_50 : StringJsonSetting
    {
        /// <summary>
        /// The arguments are the SecurityCheck call type, the WifiEncryption setting type, "wKey",
        /// the dotted path data.wlan.access.encryption and "Unknown".
        /// </summary>
        public WifiEncryptionSetting_7_50(IAbLog log, StorageService storageService) : base(log, storageService, DataCallType.SecurityCheck, SettingType.WifiEncryption, "wKey", "data.wlan.access.encryption", "Unknown")
        {
        }
    }
}
