/*
 * Lists ten setting kinds with consecutive codes 0 through 9; AccessViaHttps, being zero, is what
 * an unset value reads as.
 */
namespace RouterGuard.Model.Enums
{
    public enum SettingType
    {
        AccessViaHttps = 0,
        AccessViaFtps = 1,
        AccessViaMyFritz = 2,
        HttpsDefaultPort = 3,
        FtpsDefaultPort = 4,
        FirewallStealthMode = 5,
        FirmwareAutoUpdateMode = 6,
        SecondFactorAuthentication = 7,
        WifiRestrictedToKnownDevices = 8,
        WifiEncryption = 9
    }
}
