/*
 * Carries the UDN to connect to and the caller's own IP addresses in that subnet, stored as the
 * given list reference.
 */
using System.Collections.Generic;
using System.Net;

namespace RouterGuard.Model.Messages
{
    public class Connect
    {
        public string UDN { get; set; }

        public List<IPAddress> OwnIpsInSubnet { get; }
        public Connect(string udn, List<IPAddress> ownIpsInSubnet)
        {
            UDN = udn;
            this.OwnIpsInSubnet = ownIpsInSubnet;
        }
    }
}
