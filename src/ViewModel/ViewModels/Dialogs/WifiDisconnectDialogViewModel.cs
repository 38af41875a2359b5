/*
 * Asks for confirmation before switching off the Wi-Fi of one connection type. Either button
 * closes the dialog and then publishes the answer together with that type, so the listener knows
 * which Wi-Fi it concerns. Closing through CloseCommand publishes no answer.
 */
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels.Dialogs;

/// <summary>
/// Confirms switching a Wi-Fi off, which can cut off this PC.
/// </summary>
public class WifiDisconnectDialogViewModel : BaseDialogViewModel
{
    public DeviceConnectionType DeviceConnectionType { get; }

    public ICommand YesCommand { get; }
    public ICommand NoCommand { get; }

    public WifiDisconnectDialogViewModel(IAbLog log, IMessageHub messageHub, DeviceConnectionType deviceConnectionType) : base(log, messageHub, DialogType.WifiDisconnect)
    {
        DeviceConnectionType = deviceConnectionType;
        YesCommand = new RelayCommand(x => Answer(MessageBoxResult.Yes));
        NoCommand = new RelayCommand(x => Answer(MessageBoxResult.No));
    }

    private void Answer(MessageBoxResult result)
    {
        Close();
        _messageHub.Publish(new WifiDisconnectDialogClosed(result, DeviceConnectionType));
    }
}
