/*
 * Wraps one router setting for UI binding, building a matching tree of child view models from the
 * setting's children when constructed. Title, description and displayed value are looked up as
 * translations under a key built from the setting's type name. Changing the ignore flag updates
 * the model, publishes a SettingIgnoreChanged message and passes the same value down the child
 * tree. Refresh raises change notifications for the value properties, logs them at debug level and
 * clears the loading flag, and the open-router command publishes the setting's UI location over
 * the message hub.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using AbCommons.Commands;
using AbDefault;
using AbLanguage.Commons.Interfaces;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.FirmwareStrategy_7_10;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels
{
    public class SettingViewModel : RouterGuardBaseViewModel
    {
        /// <summary>
        /// Shared by every instance; the constructor appends the SettingType name, so a type named
        /// X yields the base key "RouterGuard.Settings.X" and Title looks up
        /// "RouterGuard.Settings.X.Title".
        /// </summary>
        private readonly static string _translationPrefix = "RouterGuard.Settings.";

        private readonly ISetting _setting;
        private readonly string _translationBaseName;

        public bool BoolValue => _setting.BoolValue;

        public ObservableCollection<SettingViewModel> ChildSettingViewModels { get; set; } = new ObservableCollection<SettingViewModel>();

        public DataCallType DataCallType => _setting.DataCallType;

        public string Description => AbstractApplication.Language.GetTranslation(_translationBaseName + ".Desc");

        public bool HasToggle => _setting.HasToggle;

        public bool IsIgnored
        {
            get { return _setting.IsSettingIgnored(); }
            // Setting a parent assigns the same value to each child through this same setter, so
            // every node in the subtree stores the flag, publishes its own SettingIgnoreChanged
            // message and raises its own notification.
            set
            {
                _setting.IgnoreSetting(value);
                _messageHub.Publish(new SettingIgnoreChanged());
                InvokePropertyChanged(nameof(IsIgnored));

                foreach (SettingViewModel setting in ChildSettingViewModels)
                {
                    setting.IsIgnored = value;
                }
            }
        }
        /// <summary>
        /// Starts true and only becomes false at the end of Refresh, so bindings can tell whether
        /// values have been read yet.
        /// </summary>
        public bool IsLoading { get; private set; } = true;

        public bool IsParent => _setting.Children.Count > 0;

        public bool IsAvailable => _setting.IsAvailable;

        public bool IsSetToRecommendation => _setting.IsSetToRecommendation();

        public int IntValue => _setting.IntValue;

        public ICommand OpenRouterCommand { get; }

        public SettingType SettingType => _setting.SettingType;

        public string StringValue => _setting.StringValue;

        public string Title => AbstractApplication.Language.GetTranslation(_translationBaseName + ".Title");

        public string UIValue
        {
            get
            {
                // WifiEncryption is translated only for the 7_10 firmware setting; every other type
                // treats UIValue as a translation key suffix.
                switch (SettingType)
                {
                    case SettingType.WifiEncryption:
                        if (_setting is WifiEncryptionSetting_7_10)
                        {
                            return AbstractApplication.Language.GetTranslation($"{_translationBaseName}.{_setting.UIValue}");
                        }

                        return _setting.UIValue;
                    default:
                        return AbstractApplication.Language.GetTranslation($"{_translationBaseName}.{_setting.UIValue}");
                }
            }
        }

        public SettingViewModel(IAbLog log, IMessageHub messageHub, ISetting setting) : base(log, messageHub)
        {
            _setting = setting;
            // The translation base key is fixed here from the setting's type and is reused by
            // Title, Description and UIValue.
            _translationBaseName = _translationPrefix + Enum.GetName(typeof(SettingType), _setting.SettingType);

            // Children are wrapped once, sharing this instance's log and message hub;
            // ChildSettingViewModels is not rebuilt from the model afterwards.
            _setting.Children.ForEach(s =>
            {
                ChildSettingViewModels.Add(new SettingViewModel(log, messageHub, s));
            });

            OpenRouterCommand = new RelayCommand(OpenRouter);
        }

        /// <summary>
        /// Raises only Title and Description; the translated UIValue is re-read when Refresh runs.
        /// </summary>
        public void LanguageChanged()
        {
            InvokePropertyChanged(nameof(Title));
            InvokePropertyChanged(nameof(Description));
        }

        /// <summary>
        /// Each property is notified and then read into the debug log, so the log shows what
        /// bindings will fetch; IsLoading is cleared last, after all values have been announced.
        /// </summary>
        public void Refresh()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine($"Values for SettingType '{SettingType}'");

            InvokePropertyChanged(nameof(BoolValue));
            builder.AppendLine($"Boolean Value: {BoolValue}");

            InvokePropertyChanged(nameof(IntValue));
            builder.AppendLine($"Integer Value: {IntValue}");

            InvokePropertyChanged(nameof(StringValue));
            builder.AppendLine("String Value: " + StringValue);

            InvokePropertyChanged(nameof(UIValue));
            builder.AppendLine("UI Value: " + UIValue);

            _log.Debug(builder.ToString());

            InvokePropertyChanged(nameof(IsSetToRecommendation));

            IsLoading = false;
            InvokePropertyChanged(nameof(IsLoading));
        }

        /// <summary>
        /// The command parameter is unused; the published message carries only the setting's UI
        /// location.
        /// </summary>
        private void OpenRouter(object obj)
        {
            _messageHub.Publish(new OpenRouterLink(_setting.UILocation));
        }
    }
}
