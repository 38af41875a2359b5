using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// The router could not be reached; DataService closes the dialog after the next successful login.
/// </summary>
public class ConnectionErrorDialogViewModel : BaseDialogViewModel
{
    public ConnectionErrorDialogViewModel(IAbLog log, IMessageHub messageHub) : base(log, messageHub, DialogType.ConnectionError)
    {
    }
}
