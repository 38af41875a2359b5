using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// Asks whether the router's raw responses go into the system information; either answer collects
/// it, closing the dialog does not.
/// </summary>
public class SystemInformationDialogViewModel : BaseDialogViewModel
{
    public ICommand YesCommand { get; }
    public ICommand NoCommand { get; }

    public SystemInformationDialogViewModel(IAbLog log, IMessageHub messageHub) : base(log, messageHub, DialogType.SystemInformation)
    {
        YesCommand = new RelayCommand(x => Answer(MessageBoxResult.Yes));
        NoCommand = new RelayCommand(x => Answer(MessageBoxResult.No));
    }

    private void Answer(MessageBoxResult result)
    {
        Close();
        _messageHub.Publish(new SystemInformationDialogClosed(result));
    }
}
