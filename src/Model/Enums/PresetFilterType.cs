/*
 * Preset log filter categories; each view model resolves one to a set of log types.
 */
namespace RouterGuard.Model.Enums
{
    public enum PresetFilterType
    {
        Unknown,
        SuccessfulExternalLogins,
        FailedExternalLogins,
        NewDeviceDetected,
        Wifi
    }
}
