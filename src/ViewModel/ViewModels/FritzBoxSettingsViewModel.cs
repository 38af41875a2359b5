using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AbLanguage;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Services;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// The router's security settings, one row per setting of the running monitoring. Rows show as
/// loading until the data of their DataCallType arrives.
/// </summary>
public class FritzBoxSettingsViewModel : RouterGuardBaseViewModel
{
    private readonly DataService _dataService;
    private readonly MainViewModel _mainViewModel;
    private List<ISetting> _settings = new();
    private List<SettingViewModel> _settingViewModels = new();

    /// <summary>
    /// Replaced as a whole when the settings change, so it may be set off the UI thread.
    /// </summary>
    public List<SettingViewModel> SettingViewModels
    {
        get => _settingViewModels;
        private set => SetProperty(ref _settingViewModels, value);
    }

    public ICommand BackCommand => _mainViewModel.SelectViewCommand;

    public FritzBoxSettingsViewModel(IAbLog log, IMessageHub messageHub, DataService dataService, MainViewModel mainViewModel, Language language) : base(log, messageHub)
    {
        _dataService = dataService;
        _mainViewModel = mainViewModel;

        language.LanguageChanged += (newLanguage) => ForEach(SettingViewModels, x => x.LanguageChanged());
    }

    protected override void SubscribeToMessages()
    {
        _messageHub.Subscribe<DataRefreshed>(DataRefreshed);
        _messageHub.Subscribe<SettingIgnoreChanged>(x => ForEach(SettingViewModels, y => { if (!y.IsLoading) y.Refresh(); }));
        _messageHub.Subscribe<Disconnect>(x => CreateSettingViewModels());
    }

    private void DataRefreshed(DataRefreshed obj)
    {
        if (obj.DataType != DataType.Settings)
        {
            return;
        }

        // The settings list is rebuilt at every start of monitoring.
        if (!_settings.SequenceEqual(_dataService.Settings))
        {
            CreateSettingViewModels();
        }

        ForEach(SettingViewModels, x => { if (x.DataCallType == obj.DataCallType) x.Refresh(); });
    }

    private void CreateSettingViewModels()
    {
        _settings = _dataService.Settings.ToList();
        SettingViewModels = _settings.Select(x => new SettingViewModel(_log, _messageHub, x)).ToList();
    }

    /// <summary>
    /// Runs the action on every row and on the rows of its sub-settings.
    /// </summary>
    private static void ForEach(IEnumerable<SettingViewModel> settingViewModels, System.Action<SettingViewModel> action)
    {
        foreach (var settingViewModel in settingViewModels)
        {
            action(settingViewModel);
            ForEach(settingViewModel.ChildSettingViewModels, action);
        }
    }
}
