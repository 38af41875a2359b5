/*
 * Lists eleven notification kinds with consecutive codes 0 through 10; ConnectionError, being
 * zero, is what an unset value reads as.
 */
namespace RouterGuard.Model.Enums
{
    public enum NotificationType
    {
        ConnectionError = 0,
        CredentialError = 1,
        FailedLogin = 2,
        SuccessfulLogin = 3,
        RouterGuardStarted = 4,
        NewDeviceDetected = 5,
        Reminder = 6,
        FirmwareUpdateAvailable = 7,
        NotInNetwork = 8,
        Trial = 9,
        NewScamNumbersAdded = 10
    }
}
