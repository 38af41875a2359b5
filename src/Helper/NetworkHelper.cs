/*
 * Finds the local network interface used to reach a given IP address and reports the first usable
 * IPv4 default gateway. The interface lookup asks the Windows IP helper for the best route
 * interface and matches its index against each interface's IPv4 properties. When that call fails,
 * it falls back to binding a socket to the address.
 */
using AbLog.Commons.Interfaces;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace RouterGuard.Helper
{
    public static class NetworkHelper
    {
        [System.Runtime.InteropServices.DllImport("iphlpapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetBestInterface(UInt32 destAddr, out UInt32 bestIfIndex);

        public static NetworkInterface GetNetworkInterfaceForIPAddress(IAbLog log, IPAddress ipAddress)
        {
            if (ipAddress == null)
            {
                return null;
            }

            try
            {
                uint bestInterface;
                // Only the first four address bytes are read, in machine byte order, so the
                // integer keeps the address's byte layout in memory. GetBestInterface returns zero
                // on success.
                var ret = NetworkHelper.GetBestInterface(BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0), out bestInterface);
                if (ret != 0)
                {
                    // Binding works only if the address belongs to this machine; otherwise the
                    // constructor throws, and the catch below logs a warning and returns null. On
                    // success, the interface that owns the bound local address is returned.
                    using (var socket = new UdpClient(new IPEndPoint(ipAddress, 0)))
                    {
                        var localAddress = ((IPEndPoint)socket.Client.LocalEndPoint).Address;

                        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                        {
                            if (ni.GetIPProperties().UnicastAddresses.Any(x => x.Address.Equals(localAddress)))
                            {
                                return ni;
                            }
                        }
                    }
                }
                else
                {
                    foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // Interfaces without IPv4 are skipped, since GetIPv4Properties can throw for
                        // them.
                        if (ni.Supports(NetworkInterfaceComponent.IPv4) && ni.GetIPProperties().GetIPv4Properties()?.Index == bestInterface)
                        {
                            return ni;
                        }
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                log?.Warn($"Error while retrieving NetworkInterface for IP Address {ipAddress}", e);
                return null;
            }
        }

        public static IPAddress GetDefaultGateway()
        {
            // Considers only interfaces that are up and not loopback. It skips gateways without an
            // address, non-IPv4 ones and those whose bytes are all zero, and returns the first
            // remaining one in enumeration order, or null if there is none.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties()?.GatewayAddresses)
                .Select(g => g?.Address)
                .Where(a => a != null)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                .Where(a => Array.FindIndex(a.GetAddressBytes(), b => b != 0) >= 0)
                .FirstOrDefault();
        }
    }
}
