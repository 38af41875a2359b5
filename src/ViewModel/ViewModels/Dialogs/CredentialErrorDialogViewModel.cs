using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// The router refused the stored credentials; the login view is shown behind the dialog.
/// </summary>
public class CredentialErrorDialogViewModel : BaseDialogViewModel
{
    public CredentialErrorDialogViewModel(IAbLog log, IMessageHub messageHub) : base(log, messageHub, DialogType.CredentialError)
    {
    }
}
