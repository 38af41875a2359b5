/*
 * Carries a NetworkDevice and whether it should now be ignored or no longer ignored.
 */
namespace RouterGuard.Model.Messages
{
    public class IgnoreDevice
    {
        public NetworkDevice NetworkDevice { get; }
        public bool Ignore { get; }

        public IgnoreDevice(NetworkDevice device, bool ignore)
        {
            this.NetworkDevice = device;
            this.Ignore = ignore;
        }
    }
}
