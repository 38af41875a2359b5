/*
 * Kinds of dialogs the app can show, from credential errors to wifi disconnects.
 */
namespace RouterGuard.Model.Enums
{
    public enum DialogType
    {
        CredentialError,
        ConnectionError,
        ExtendedWifiLogging,
        FirmwareUpdate,
        FirmwareUpdateRequired,
        RenameNetworkDevice,
        SetWifiPassphrase,
        SystemInformation,
        WifiDisconnect
    }
}
