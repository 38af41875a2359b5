/*
 * Abstract base for router settings. It holds a setting's identity (data call type, setting type,
 * UI location, JSON paths) together with slots for a bool, int or string value that subclasses
 * fill in their Refresh overloads. Subclasses also decide the recommendation check, ignore
 * handling and the text shown through UIValue.
 */
using System.Collections.Generic;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using AbLog.Commons.Interfaces;

namespace RouterGuard.Model.Settings
{
    public abstract class SettingBase: ISetting
    {
        protected IAbLog _log;
        public DataCallType DataCallType { get; }
        public SettingType SettingType { get; }
        public string UILocation { get; }
        public string[] DataPaths { get; }
        public bool BoolValue { get; protected set; }
        public int IntValue { get; protected set; }
        public string StringValue { get; protected set; }
        /// <summary>
        /// Defaults to true and is publicly settable, so a parent setting can switch its Children
        /// off. The Refresh implementations shown skip updating values while it is false.
        /// </summary>
        public bool IsAvailable { get; set; } = true;
        public bool HasToggle { get; protected set; }
        public bool IsIgnored { get; protected set; }
        public string UIValue => GetUIValue();
        public List<ISetting> Children { get; set; } = new List<ISetting>();

        protected SettingBase(IAbLog log, DataCallType dataCallType, SettingType settingType, string uilocation, string dataPath = null)
        {
            _log = log;
            DataCallType = dataCallType;
            SettingType = settingType;
            UILocation = uilocation;
            // A null dataPath still yields a one-element array holding null, so DataPaths[0] can
            // be read without an index error.
            DataPaths = new []{dataPath};
        }

        protected SettingBase(IAbLog log, DataCallType dataCallType, SettingType settingType, string uilocation, string[] dataPaths)
        {
            _log = log;
            DataCallType = dataCallType;
            SettingType = settingType;
            UILocation = uilocation;
            DataPaths = dataPaths;
        }

        public abstract bool IsSetToRecommendation();
        public abstract void Refresh(JsonData data);

        public abstract void Refresh(object data);

        public abstract bool IsSettingIgnored();

        public abstract void IgnoreSetting(bool trigger);

        protected abstract string GetUIValue();
    }
}
