/*
 * View model for one preset filter toggle. It keeps the log types its preset covers and answers
 * whether a given log type belongs to it. It shows a translated label with a match count. Toggling
 * IsActive calls back into the owner, and the owner pushes counts in through UpdateCount.
 */
using System.Collections.Generic;
using System.Linq;
using AbCommons.ViewModels;
using AbDefault;
using RouterGuard.Helper;
using RouterGuard.Model.Enums;

namespace RouterGuard.ViewModel.ViewModels
{
    public class PresetFilterTypeViewModel : BaseViewModel
    {
        private static readonly string _translationPrefix = "RouterGuard.PresetFilterType.";

        private readonly System.Action _presetFilterTypeFilterChanged;
        private readonly PresetFilterType _presetFilterType;
        private readonly List<LogType>    _logTypes;

        private bool _isActive;
        private int  _count;

        public bool              Enabled             => Count > 0;
        public PresetFilterType  PresetFilterType    => _presetFilterType;
        /// <summary>
        /// The key is the prefix plus the enum name. For example, Wifi with Count 3 gives the
        /// translation of "RouterGuard.PresetFilterType.Wifi" followed by " (3)".
        /// </summary>
        public string            PresetFilterTypeString => AbstractApplication.Language.GetTranslation(_translationPrefix + System.Enum.GetName(typeof(PresetFilterType), PresetFilterType)) + $" ({Count})";

        public int Count
        {
            get => _count;
            private set
            {
                SetProperty(ref _count, value);

                // Enabled and the label are computed from Count, so their change notifications
                // have to be raised here.
                InvokePropertyChanged(nameof(Enabled));
                InvokePropertyChanged(nameof(PresetFilterTypeString));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                SetProperty(ref _isActive, value);

                // Called after SetProperty on every assignment, so the owner sees the new state
                // when it re-filters.
                _presetFilterTypeFilterChanged();
            }
        }

        public PresetFilterTypeViewModel(PresetFilterType presetFilterType, bool isActive, System.Action presetFilterTypeFilterChanged)
        {
            _presetFilterTypeFilterChanged = presetFilterTypeFilterChanged;
            _presetFilterType              = presetFilterType;
            // The preset's log types are resolved once, as a list snapshot, at construction.
            _logTypes                      = LogTypeHelper.GetLogTypesForPresetFilterType(PresetFilterType).ToList();
            // Assigns the field directly so the change callback does not fire during construction.
            _isActive                      = isActive;
        }

        public bool ShowLogType(LogType logType)
        {
            return _logTypes.Contains(logType);
        }

        public void UpdateCount(int count)
        {
            Count = count;
        }
    }
}
