/*
 * Pairs a discovered FritzBox with the local IP address it was found from.
 */
using System.Net;

namespace RouterGuard.Model.Messages
{
    public class DeviceFound
    {
        public FritzBox Device { get; }
        public IPAddress OwnIP { get; }
        public DeviceFound(FritzBox device, IPAddress ownIP)
        {
            Device = device;
            OwnIP = ownIP;
        }
    }
}
