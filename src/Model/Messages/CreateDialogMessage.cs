/*
 * Describes a dialog to create. Connection type, MAC address and old name are optional and default
 * to null, so each dialog type reads only what it needs.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class CreateDialogMessage
    {
        public CreateDialogMessage(DialogType dialogType, DeviceConnectionType? deviceConnectionType = null, string macAddress = null, string oldName = null)
        {
            DialogType = dialogType;
            DeviceConnectionType = deviceConnectionType;
            MacAddress = macAddress;
            OldName = oldName;
        }

        public DialogType DialogType { get; }
        public DeviceConnectionType? DeviceConnectionType { get; }
        public string MacAddress { get; }
        public string OldName { get; }
    }
}
