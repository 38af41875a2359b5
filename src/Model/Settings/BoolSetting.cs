/*
 * A boolean setting that takes its value either from one or more JSON paths in a JsonData payload
 * or from a boxed bool supplied directly, and compares it with a stored recommendation. Both
 * Refresh overloads leave BoolValue untouched when the data is null, when IsAvailable is false, or
 * when reading fails, logging warnings and errors instead of throwing. The ignore state and the
 * recommended value come from StorageService, keyed by SettingType.
 */
using System;
using System.Linq;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Services;
using AbLog.Commons.Interfaces;

namespace RouterGuard.Model.Settings
{
    public class BoolSetting : SettingBase
    {
        private readonly StorageService _storageService;
        public bool FallbackValue { get; }

        public BoolSetting(IAbLog log, StorageService storageService, DataCallType dataCallType, SettingType settingType, string uiLocation, string[] dataPaths, bool fallbackValue)
            : base(log, dataCallType, settingType, uiLocation, dataPaths)
        {
            _storageService = storageService;
            HasToggle = true;
            FallbackValue = fallbackValue;
        }

        public BoolSetting(IAbLog log, StorageService storageService, DataCallType dataCallType, SettingType settingType, string uiLocation, string dataPath, bool fallbackValue)
            : base(log, dataCallType, settingType, uiLocation, dataPath)
        {
            _storageService = storageService;
            HasToggle = true;
            FallbackValue = fallbackValue;
        }

        /// <summary>
        /// With several paths, the value is true as soon as any path reads true, and each read uses
        /// the same fallback. For example, paths a and b where a reads false and b reads true give
        /// true, and a path that reads null counts as FallbackValue.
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
                    BoolValue = DataPaths.Any(x => data.ReadBoolSetting(x, FallbackValue));
            }
            catch (Exception e)
            {
                _log.Error($"Error while refreshing value for DataCallType '{DataCallType}' -> SettingType '{SettingType}'", e);
            }
        }

        /// <summary>
        /// Expects a boxed bool. Any other type makes the cast throw InvalidCastException, which is
        /// caught and logged, leaving BoolValue as it was.
        /// </summary>
        public override void Refresh(object data)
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
                    BoolValue = (bool)data;
            }
            catch (Exception e)
            {
                _log.Error($"Error while refreshing value for DataCallType '{DataCallType}' -> SettingType '{SettingType}'", e);
            }
        }

        public override bool IsSetToRecommendation()
        {
            // if the value is equal to the recommended value, then it follows the recommendation
            return BoolValue == _storageService.GetDefaultBoolRecommendation(SettingType);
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
            // bool.ToString yields "True" or "False", so UIValue carries those capitalised
            // strings.
            return BoolValue.ToString();
        }
    }
}
