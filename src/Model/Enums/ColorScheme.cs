/*
 * Two color schemes for the UI: Bright (value 0) and Dark.
 */
namespace RouterGuard.Model.Enums
{
    public enum ColorScheme
    {
        Bright,
        Dark,
    }
}
