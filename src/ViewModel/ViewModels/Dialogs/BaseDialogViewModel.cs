using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// A dialog shown over the main window; closing it only hides it, the answer is published by the
/// dialog itself.
/// </summary>
public abstract class BaseDialogViewModel : RouterGuardBaseViewModel
{
    private readonly DialogType _dialogType;

    public ICommand CloseCommand { get; }

    protected BaseDialogViewModel(IAbLog log, IMessageHub messageHub, DialogType dialogType) : base(log, messageHub)
    {
        _dialogType = dialogType;
        CloseCommand = new RelayCommand(x => Close());
    }

    protected virtual void Close()
    {
        _messageHub.Publish(new CloseDialogMessage(_dialogType));
    }
}
