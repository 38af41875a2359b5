/*
 * Two service states; Started is zero and therefore the default value.
 */
namespace RouterGuard.Model.Enums
{
    public enum ServiceState
    {
        Started = 0,
        Stopped = 1
    }
}
