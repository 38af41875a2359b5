/*
 * Declares the Wi-Fi encryption setting as an IntSetting fed by the security-check data call, with
 * key "wKey", path "data.wlan.access.encryption.enc" and 0 as its default.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Settings;
using RouterGuard.Services;

namespace RouterGuard.Model.FirmwareStrategy_7_10
{
	public class WifiEncryptionSetting_7_10 : IntSetting
	{
		public WifiEncryptionSetting_7_10(IAbLog log, StorageService storageService)
			: base(log, storageService, DataCallType.SecurityCheck, SettingType.WifiEncryption, "wKey", "data.wlan.access.encryption.enc", 0) { }
	}
}
