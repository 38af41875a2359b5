/*
 * Holds a single result, Close, which is also the default value.
 */
namespace RouterGuard.Model.Enums
{
    public enum NotificationResult
    {
        Close = 0
    }
}
