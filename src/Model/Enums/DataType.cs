/*
 * Categories of data: network, settings, wifi, calls, barring calls.
 */
namespace RouterGuard.Model.Enums
{
    public enum DataType
    {
        Network,
        Settings,
        Wifi,
        Calls,
        BarringCalls
    }
}
