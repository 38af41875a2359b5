using System;
using System.Collections.Generic;
using System.Linq;
using AbCommons.ViewModels;
using RouterGuard.Helper;
using RouterGuard.Model.Enums;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// ViewModel for call list of one call type (e.g., allow active incoming calls but not missed incoming calls and so on...)
/// </summary>
public class CallTypePresetFilterTypeViewModel : BasePresetFilterTypeViewModel<CallType>
{
    public CallTypePresetFilterTypeViewModel(CallType presetFilterType, bool isActive,
        Action presetFilterTypeFilterChanged) : base(presetFilterType, isActive, presetFilterTypeFilterChanged)
    {
    }
}

public class CallBarringTypePresetFilterTypeViewModel : BasePresetFilterTypeViewModel<CallBarringType>
{
    public CallBarringTypePresetFilterTypeViewModel(CallBarringType presetFilterType, bool isActive,
        Action presetFilterTypeFilterChanged) : base(presetFilterType, isActive, presetFilterTypeFilterChanged)
    {
    }
}

/// <summary>
/// ViewModel for preset filter types (e.g., active incoming calls, rejected incoming calls and so on...)
/// </summary>
public class BasePresetFilterTypeViewModel<T> : BaseViewModel
{
    /// <summary>
    /// The translation key is this prefix plus the enum member name, e.g.
    /// "RouterGuard.PresetFilterType.Missed".
    /// </summary>
    private static readonly string _translationPrefix = "RouterGuard.PresetFilterType.";

    private readonly List<T> _types;
    private readonly Action _presetFilterTypeFilterChanged;
    private readonly T _presetFilterType;
        
    private bool _isActive;
    private int _count;

    /// <summary>
    /// A filter with no matching items is disabled in the UI.
    /// </summary>
    public bool Enabled => Count > 0;
    public T PresetFilterType => _presetFilterType;
    /// <summary>
    /// Shows the translated name followed by the count, e.g. "Missed (3)".
    /// </summary>
    public string PresetFilterTypeString => AbDefault.AbstractApplication.Language.GetTranslation(_translationPrefix + Enum.GetName(typeof(T), PresetFilterType)) + string.Format(" ({0})", Count);
    public int Count
    {
        get => _count;
        private set
        {
            // The label and the enabled state both depend on the count, so both are raised
            // whenever the count is set.
            SetProperty(ref _count, value);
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
            // The callback runs on every assignment, even when the value has not changed, so the
            // owner refilters each time.
            _presetFilterTypeFilterChanged();
        }
    }
        
    public BasePresetFilterTypeViewModel(T presetFilterType, bool isActive, Action presetFilterTypeFilterChanged)
    {
        _presetFilterType = presetFilterType;
        // The field is set directly so that building the filter does not fire the change callback.
        _isActive = isActive;
        _presetFilterTypeFilterChanged = presetFilterTypeFilterChanged;
            
        // Each filter covers exactly one type; the list holds that single entry.
        _types = new List<T> { presetFilterType };
    }
        
    /// <summary>
    /// State if a certain call type should be shown due to the preset filter type.
    /// </summary>
    public bool ShowType(T type)
    {
        return _types.Contains(type);
    }

    /// <summary>
    /// Updates the count of the <see cref="PresetFilterType"/> which should be shown (<see cref="BasePresetFilterTypeViewModel{T}.ShowType"/>).
    /// </summary>
    public void UpdateCount(int count)
    {
        Count = count;
    }
}

public class LogPresetFilterTypeViewModel : BasePresetFilterTypeViewModel<LogPresetFilterType>
{
        
    private readonly List<LogType> _logTypes;

    public LogPresetFilterTypeViewModel(LogPresetFilterType presetFilterType, bool isActive, Action presetFilterTypeFilterChanged) : base(presetFilterType, isActive, presetFilterTypeFilterChanged)
    {
        // Log types are resolved once here; ShowLogType is separate from ShowType and checks the
        // mapped log types instead of the preset type itself.
        _logTypes = LogTypeHelper.GetLogTypesForPresetFilterType(PresetFilterType).ToList();
    }
    
    
    /// <summary>
    /// State if a certain log type should be shown due to the preset filter type.
    /// </summary>
    public bool ShowLogType(LogType logType)
    {
        return _logTypes.Contains(logType);
    }
}
