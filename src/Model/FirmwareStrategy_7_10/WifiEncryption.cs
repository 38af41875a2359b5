/*
 * Encryption modes with sparse explicit codes; Unknown, zero, is the default.
 */
namespace RouterGuard.Model.FirmwareStrategy_7_10
{
    public enum WifiEncryption
    {
        Unknown = 0,
        WPA2 = 3,
        WPAWPA2 = 4,
        WPA2WPA3 = 6
    }
}
