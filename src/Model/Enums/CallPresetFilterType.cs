/*
 * Preset filters for the call overview; Unknown is default 0.
 */
namespace RouterGuard.Model.Enums
{
    public enum CallPresetFilterType
    {
        Unknown,
        Incoming,
        Outgoing,
        Blocked,
    }
}
