/*
 * Exposes a FritzBox model object to bindings through read-only pass-through properties.
 */
using AbCommons.ViewModels;
using RouterGuard.Model;

namespace RouterGuard.ViewModel.ViewModels
{
    public class FritzBoxViewModel : BaseViewModel
    {
        private readonly FritzBox _fritzbox;

        public bool IsSupported => _fritzbox.IsSupported;
        public FritzBox FritzBox => _fritzbox;
        public string ModelName => _fritzbox.ModelName;
        public string FirmwareVersion => _fritzbox.FirmwareVersion;
        public bool IsNewDesign => _fritzbox.IsNewDesign;

        public FritzBoxViewModel(FritzBox fritzbox)
        {
            _fritzbox = fritzbox;
        }

        /// <summary>
        /// Only IsSupported is re-announced, so bindings to the other properties keep their first
        /// values after the model changes.
        /// </summary>
        public void Refresh()
        {
            InvokePropertyChanged(nameof(IsSupported));
        }
    }
}
