/*
 * Starts at 1, so default value 0 is no named member.
 */
namespace RouterGuard.Model.Enums
{
    public enum CallBarringType
    {
        Automatic = 1,
        Manual
    }
}
