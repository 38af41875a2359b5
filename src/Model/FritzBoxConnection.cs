/*
 * Immutable name, IP address text and UDN of the chosen device, as stored in
 * AppSettings.ConnectedDevice.
 */
namespace RouterGuard.Model
{
    public class FritzBoxConnection
    {
        public string Name { get; }

        public string IPAddress { get; }

        public string UDN { get; }

        public FritzBoxConnection(string name, string iPAddress, string udn)
        {
            Name = name;
            IPAddress = iPAddress;
            UDN = udn;
        }
    }
}
