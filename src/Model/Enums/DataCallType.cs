/*
 * Identifies the data source or client used for a request; SettingHelper maps
 * FirmwareAutoUpdateMode to UserInterfaceClient. Unknown is 0.
 */
namespace RouterGuard.Model.Enums
{
    public enum DataCallType
    {
        Unknown,
        Info,
        SecurityCheck,
        Log,
        MyFritz,
        NetDev,
        WSet,
        CallBarringListClient,
        CallListClient,
        UserInterfaceClient,
        WLANConfigurationClient,
        WLANConfigurationClient2,
        WLANConfigurationClient3,
        WGuest
    }
}
