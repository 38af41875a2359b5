/*
 * Three monitoring states; zero, Inactive, is the enum's default value.
 */
namespace RouterGuard.Model.Enums
{
    public enum MonitoringStatus
    {
        Inactive = 0,
        Active = 1,
        Interrupted = 2
    }
}
