/*
 * Carries the MessageBoxResult of the Wi-Fi disconnect dialog and the DeviceConnectionType it was
 * opened for, so the receiver can act per connection type.
 */
using System.Windows;

namespace RouterGuard.Model.Messages
{
    public class WifiDisconnectDialogClosed
    {
        public Model.Enums.DeviceConnectionType DeviceConnectionType { get; }
        public MessageBoxResult Result { get; }

        public WifiDisconnectDialogClosed(MessageBoxResult result, Model.Enums.DeviceConnectionType deviceConnectionType)
        {
            Result = result;
            DeviceConnectionType = deviceConnectionType;
        }
    }
}
