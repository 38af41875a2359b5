/*
 * Declares the MyFritz access setting as a BoolSetting fed by the MyFritz data call, with key
 * "mfSet", path "data.mfEnabled" and false as its default.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Settings;
using RouterGuard.Services;

namespace RouterGuard.Model.FirmwareStrategy_7_10
{
	internal class AccessViaMyFritzSetting_7_10 : BoolSetting
	{
		internal AccessViaMyFritzSetting_7_10(IAbLog log, StorageService storageService)
			: base(log, storageService, DataCallType.MyFritz, SettingType.AccessViaMyFritz, "mfSet", "data.mfEnabled", false) { }
	}
}
