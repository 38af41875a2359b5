/*
 * Names preset log filters; Unknown is zero, the enum's default value.
 */
namespace RouterGuard.Model.Enums
{
    public enum LogPresetFilterType
    {
        Unknown = 0,
        SuccessfulExternalLogins = 1,
        FailedExternalLogins = 2,
        NewDeviceDetected = 3,
        Wifi = 4,
        All = 5
    }
}
