/*
 * UpdateCommand publishes StartFirmwareUpdate and then closes. The protected constructor lets a
 * subclass reuse this command under its own DialogType, so the close message names the subclass's
 * dialog.
 */
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// A firmware update is available; updating opens AVM's update page.
/// </summary>
public class FirmwareUpdateDialogViewModel : BaseDialogViewModel
{
    public ICommand UpdateCommand { get; }

    public FirmwareUpdateDialogViewModel(IAbLog log, IMessageHub messageHub) : this(log, messageHub, DialogType.FirmwareUpdate)
    {
    }

    protected FirmwareUpdateDialogViewModel(IAbLog log, IMessageHub messageHub, DialogType dialogType) : base(log, messageHub, dialogType)
    {
        UpdateCommand = new RelayCommand(x =>
        {
            _messageHub.Publish(new StartFirmwareUpdate());
            Close();
        });
    }
}
