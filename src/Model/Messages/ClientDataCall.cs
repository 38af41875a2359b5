/*
 * Message whose DataCallType names which client service a request targets. The static properties
 * are prebuilt instances created once when the type is initialized.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    class ClientDataCall : BaseDataCall
    {
        public ClientDataCall(DataCallType type) : base(type)
        {
        }

        /// <summary>
        /// Each property returns the same object on every read, so Type, which has a public setter,
        /// is shared by every user of that instance.
        /// </summary>
        public static ClientDataCall CallBarringListClientCall { get; } = new ClientDataCall(DataCallType.CallBarringListClient);
        public static ClientDataCall CallListClientCall { get; } = new ClientDataCall(DataCallType.CallListClient);
        public static ClientDataCall LogClientCall { get; } = new ClientDataCall(DataCallType.Log);
        public static ClientDataCall UserClientCall { get; } = new ClientDataCall(DataCallType.UserInterfaceClient);
        /// <summary>
        /// The two Wi-Fi entries use the first and second WLAN configuration types. The guest
        /// entries use the third or the second, depending on whether the device has 5 GHz.
        /// </summary>
        public static ClientDataCall Wifi24GHzClientCall { get; } = new ClientDataCall(DataCallType.WLANConfigurationClient);
        public static ClientDataCall Wifi5GHzClientCall { get; } = new ClientDataCall(DataCallType.WLANConfigurationClient2);
        public static ClientDataCall GuestWifiFritzBoxesWith5GhzClientCall { get; } = new ClientDataCall(DataCallType.WLANConfigurationClient3);
        public static ClientDataCall GuestWifiFritzBoxesWithout5GhzClientCall { get; } = new ClientDataCall(DataCallType.WLANConfigurationClient2);
    }
}
