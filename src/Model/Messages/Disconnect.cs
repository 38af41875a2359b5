/*
 * Carries the UDN of the device to disconnect from.
 */
namespace RouterGuard.Model.Messages
{
    public class Disconnect
    {
        public string UDN { get; set; }

        public Disconnect(string udn)
        {
            this.UDN = udn;
        }
    }
}
