/*
 * FAQ entries; a firmware notification publishes ShowFaqEntry with NewFirmwareAvailable.
 */
namespace RouterGuard.Model.Enums
{
    public enum FaqType
    {
        AccessFailed,
        DeviceNotFound,
        DeviceOnWrongBand,
        ExtendedWifiLogging,
        FailedLogin,
        NewFirmwareAvailable,
        SuccessfulLogin,
        SupportedDevice,
    }
}
