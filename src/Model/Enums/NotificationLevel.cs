/*
 * Two notification levels; Critical is zero, so it is the default.
 */
namespace RouterGuard.Model.Enums
{
    public enum NotificationLevel
    {
        Critical = 0,
        Misc = 1
    }
}
