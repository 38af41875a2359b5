/*
 * Carries the new list of own IP addresses, stored as the given reference.
 */
using System.Collections.Generic;
using System.Net;

namespace RouterGuard.Model.Messages
{
    public class OwnIPAdressesChanged
    {
        public List<IPAddress> Addresses { get; }
        public OwnIPAdressesChanged(List<IPAddress> addresses)
        {
            Addresses = addresses;
        }
    }
}
