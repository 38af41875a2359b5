using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// The router's firmware is older than the supported minimum, so it cannot be monitored.
/// </summary>
public class FirmwareUpdateRequiredDialogViewModel : FirmwareUpdateDialogViewModel
{
    public FirmwareUpdateRequiredDialogViewModel(IAbLog log, IMessageHub messageHub) : base(log, messageHub, DialogType.FirmwareUpdateRequired)
    {
    }
}
