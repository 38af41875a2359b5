// Stand-in for the PS.FritzBox.API library: router description, TR-64 description reader and SSDP search datagram.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PS.FritzBox.API
{
    public class FritzDevice
    {
        public IPAddress IPAddress { get; set; }

        public Uri Location { get; set; }

        public int Port { get; set; }

        public string BaseUrl { get; set; }

        public string DeviceType { get; set; }

        public string FriendlyName { get; set; }

        public string Manufacturer { get; set; }

        public string ManufacturerUrl { get; set; }

        public string ModelName { get; set; }

        public string ModelDescription { get; set; }

        public string ModelNumber { get; set; }

        public string UDN { get; set; }

        /// <summary>
        /// First child element with the given local name, whatever its namespace.
        /// </summary>
        protected static XElement GetElement(XElement parent, string name)
        {
            return parent?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        protected static string GetElementValue(XElement parent, string name)
        {
            return GetElement(parent, name)?.Value ?? string.Empty;
        }

        public override string ToString()
        {
            return $"{ModelName} ({IPAddress}, {Location})";
        }
    }

    public class DeviceInfoResult<T> : Tuple<T, string> where T : FritzDevice
    {
        public DeviceInfoResult(T device, string response) : base(device, response)
        {
        }

        public string Response => Item2;
    }

    public class Tr64DataReader
    {
        /// <summary>
        /// Downloads /tr64desc.xml from the host and port of the device location.
        /// </summary>
        public async Task<DeviceInfoResult<T>> ReadDeviceInfoAsync<T>(T device) where T : FritzDevice
        {
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            };
            using (var client = new HttpClient(handler))
            {
                var response = await client.GetStringAsync(new Uri(device.Location, "/tr64desc.xml")).ConfigureAwait(false);
                return new DeviceInfoResult<T>(device, response);
            }
        }
    }

    public class UpnpBroadcast
    {
        private const string SearchTarget = "urn:dslforum-org:device:InternetGatewayDevice:1";

        public IPAddress IpAdress { get; }

        public IPEndPoint IpEndPoint { get; }

        public byte[] Content { get; }

        public int ContentLength => Content.Length;

        private UpnpBroadcast(IPAddress address, string host)
        {
            IpAdress = address;
            IpEndPoint = new IPEndPoint(address, 1900);
            Content = Encoding.ASCII.GetBytes(
                "M-SEARCH * HTTP/1.1\r\n" +
                $"HOST: {host}:1900\r\n" +
                "MAN: \"ssdp:discover\"\r\n" +
                "MX: 5\r\n" +
                $"ST: {SearchTarget}\r\n\r\n");
        }

        public static UpnpBroadcast CreateIpV4Broadcast()
        {
            return new UpnpBroadcast(IPAddress.Parse("239.255.255.250"), "239.255.255.250");
        }

        public static UpnpBroadcast CreateIpV6Broadcast()
        {
            return new UpnpBroadcast(IPAddress.Parse("FF02::C"), "[FF02::C]");
        }
    }
}
