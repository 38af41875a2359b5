using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Settings;
using System.Collections.Generic;

namespace RouterGuard.Interfaces
{
    public interface ISetting
    {
        /// <summary>
        /// Names the router data source this setting is read from.
        /// </summary>
        DataCallType DataCallType { get; }
        SettingType SettingType { get; }
        string UILocation { get; }

        bool BoolValue { get; }
        int IntValue { get; }
        string StringValue { get; }
        string UIValue { get; }

        bool HasToggle { get; }
        bool IsIgnored { get; }
        /// <summary>
        /// The only settable member, so a setting can be marked unavailable when the router lacks
        /// it.
        /// </summary>
        bool IsAvailable { get; set; }

        /// <summary>
        /// Sub-settings shown beneath this one, for example a default port under its access
        /// setting.
        /// </summary>
        List<ISetting> Children { get; }

        bool IsSetToRecommendation();
        bool IsSettingIgnored();
        void IgnoreSetting(bool trigger);

        /// <summary>
        /// Refreshes the setting with the given json data
        /// </summary>
        void Refresh(JsonData data);

        /// <summary>
        /// Refreshes the setting with the boxed parameter.
        /// </summary>
        void Refresh(object data);
    }
}
