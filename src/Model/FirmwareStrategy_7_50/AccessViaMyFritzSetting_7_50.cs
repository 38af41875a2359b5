/*
 * Same MyFritz boolean setting as the 7_10 variant with key "mfSet", but it reads
 * "data.vcs[0].myfritz.isActive", the first element of the vcs array.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Settings;
using RouterGuard.Services;

namespace RouterGuard.Model.FirmwareStrategy_7_50
{
	public class AccessViaMyFritzSetting_7_50 : BoolSetting
	{ 
		public AccessViaMyFritzSetting_7_50(IAbLog log, StorageService storageService)
			: base(log, storageService, DataCallType.MyFritz, SettingType.AccessViaMyFritz, "mfSet", "data.vcs[0].myfritz.isActive", false) { }
	}
}
