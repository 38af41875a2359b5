/*
 * Filter choices for the call barring overview: automatic or manual entries.
 */
namespace RouterGuard.Model.Enums
{
    public enum CallBarringPresetFilterType
    {
        Automatic,
        Manual,
    }
}
