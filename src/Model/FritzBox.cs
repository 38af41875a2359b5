/*
 * Describes a discovered router and fills in its identity from one of two sources. ParseResponse
 * takes the text of a discovery reply, reads its LOCATION, SERVER and USN headers through
 * ParseUDPResponse, then asks the device's info service for its security port. CreateDeviceAsync
 * starts from an address and port instead: it asks for the security port, reads the device
 * description and parses it with ParseTR64Desc. Both paths point BaseUrl at HTTPS on the security
 * port, and both log and return null on an exception. The internal model number and firmware
 * string gathered here drive IsNewDesign and IsSupported.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

using RouterGuard.Helper;

using AbLog.Commons.Interfaces;

using PS.FritzBox.API;

namespace RouterGuard.Model
{
    public class FritzBox : FritzDevice
    {
        /// <summary>
        /// Matches a header line starting "LOCATION:" or "Location:" and captures everything after
        /// the whitespace, up to the line end, in group 2.
        /// </summary>
        private static readonly Regex _locationStringRegex = new Regex(@"^(LOCATION|Location){1}:\s+(.+)\r?$", RegexOptions.Multiline);
        /// <summary>
        /// Reads a SERVER header shaped as "name UPnP/version description ... NNNN [suffix]
        /// internal.firmware". The four-digit run inside desc becomes publicModelNo. The last token
        /// splits at its first dot: a trailing "123.07.29" gives internalModelNo 123 and firmware
        /// "07.29".
        /// </summary>
        private static readonly Regex _informationStringRegex = new Regex(@"(SERVER|Server):\s+(?<name>.+)(\s+UPnP ?/?\s?)(?<upnpVer>\S+)\s+(?<desc>.+\s+(?<publicModelNo>\d{4})(?<postFix>\s?.+)?)\s+(?<internalModelNo>\d+)\.(?<firmware>\d+\.\d+)\r?", RegexOptions.Multiline);
        /// <summary>
        /// Captures the text after "USN: uuid:" up to the next colon, giving the bare UDN without
        /// the "uuid:" prefix.
        /// </summary>
        private static readonly Regex _udnRegex = new Regex(@"^USN:\s+uuid:([^:]+)", RegexOptions.Multiline);

        /// <summary>
        /// May be null; every log call in this class uses ?. so an instance built without a logger
        /// still works.
        /// </summary>
        private readonly IAbLog? _log;

        public int InternalModelNumber { get; private set; }

        public string? FirmwareVersion { get; private set; }

        public bool IsNewDesign
        {
            get
            {
                // Depends only on InternalModelNumber, which stays 0 until one of the parse
                // methods sets it.
                return FritzBoxIconHelper.ShowNewFritzBoxIcon(InternalModelNumber);
            }
        }

        /// <summary>
        /// Recomputed from FirmwareVersion on every read.
        /// </summary>
        public bool IsSupported { get { return IsFirmwareSupported(); } }

        public FritzBox()
        {

        }

        public FritzBox(IAbLog? log, IPAddress address)
        {
            _log = log;

            IPAddress = address;
        }

        public FritzBox(IAbLog? log, IPAddress address, string response)
        {
            _log = log;

            IPAddress = address;

            ParseUDPResponse(response);
        }

        /// <summary>
        /// Queries the device directly instead of using a discovery reply. The HTTP port given is
        /// used only to ask for the security port; after that, BaseUrl, Location and Port all point
        /// to HTTPS on that port. Any exception, from the network calls or from parsing the
        /// description, is logged and yields null.
        /// </summary>
        public static async Task<FritzBox?> CreateDeviceAsync(IAbLog? log, IPAddress address, int defaultPort)
        {
            var device = new FritzBox(log, address);
            try
            {
                var uriBuilder = new UriBuilder
                {
                    Scheme = Uri.UriSchemeHttp,
                    Host = address.ToString(),
                    Port = defaultPort
                };

                var deviceInfoClient = new DeviceInfoClient(uriBuilder.Uri.ToString(), Constants.DefaultTimeout);
                var securityPort = await deviceInfoClient.GetSecurityPortAsync();

                uriBuilder.Port = securityPort;
                uriBuilder.Scheme = Uri.UriSchemeHttps;

                device.BaseUrl = uriBuilder.ToString();
                device.Location = uriBuilder.Uri ?? new UriBuilder { Scheme = "unknown", Host = uriBuilder.Host }.Uri;
                device.Port = uriBuilder.Port;

                var tr64DataReader = new Tr64DataReader();
                var deviceInfoResult = await tr64DataReader.ReadDeviceInfoAsync(device);

                try
                {
                    // Parsing errors are caught separately so that the log entry includes the raw
                    // description text that failed.
                    device.ParseTR64Desc(deviceInfoResult.Response);
                }
                catch (Exception ex)
                {
                    log?.Error($"Error while creating device async ({device.IPAddress}:{device.Port} - {deviceInfoResult.Response}", ex);

                    return null;
                }
            }
            catch (Exception ex)
            {
                log?.Error($"Error while creating device async ({device.IPAddress}:{device.Port})", ex);
                return null;
            }

            return device.Location == null ? null : device;
        }

        /// <summary>
        /// The LOCATION port taken from the discovery reply is used over HTTP to ask for the
        /// security port, and BaseUrl becomes HTTPS on that port. A null address returns null
        /// without logging; any exception is logged and returns null.
        /// </summary>
        public static FritzBox? ParseResponse(IAbLog? log, IPAddress address, string response)
        {
            try
            {
                if (address == null)
                {
                    return null;
                }

                log?.Info($"Trying to parse response for {address}: {response}");
                var fritzBox = new FritzBox(log, address, response);

                var uriBuilder = new UriBuilder
                {
                    Scheme = Uri.UriSchemeHttp,
                    Host = address.ToString(),
                    Port = fritzBox.Location.Port
                };

                var deviceInfoClient = new DeviceInfoClient(uriBuilder.Uri.ToString(), Constants.DefaultTimeout);
                // Blocks until the port query completes; a failure surfaces as an
                // AggregateException and is caught below.
                var securityPort = deviceInfoClient.GetSecurityPortAsync().Result;

                uriBuilder.Port = securityPort;
                uriBuilder.Scheme = Uri.UriSchemeHttps;

                fritzBox.BaseUrl = uriBuilder.ToString();

                // Unlike in CreateDeviceAsync, Location and Port keep the values from the
                // discovery reply; only BaseUrl moves to the security port.
                return fritzBox.Location == null ? null : fritzBox;
            }
            catch (Exception ex)
            {
                log?.Error($"Error when trying to parse response for device (Response: {response})", ex);

                return null;
            }
        }

        /// <summary>
        /// Parses the firmware string with the invariant culture and compares it with
        /// Constants.MinimumFirmwareVersion. A missing or unparseable version counts as
        /// unsupported; for example, "07.29" parses to 7.29.
        /// </summary>
        private bool IsFirmwareSupported()
        {
            if (string.IsNullOrEmpty(FirmwareVersion))
            {
                return false;
            }

            try
            {
                var value = double.Parse(FirmwareVersion!, CultureInfo.InvariantCulture);

                return value >= Constants.MinimumFirmwareVersion;
            }
            catch (Exception? ex)
            {
                _log?.Error($"Error while parsing firmware version {FirmwareVersion}", ex);
            }

            return false;
        }

        public void ParseTR64Desc(string data)
        {
            // XDocument.Parse throws on malformed XML; CreateDeviceAsync catches and logs that
            // case.
            var document = XDocument.Parse(data);

            // Either section may be absent, in which case the properties it would fill are left
            // unchanged.
            var device = GetElement(document.Root, "device");
            var systemVersion = GetElement(document.Root, "systemVersion");

            if (device != null)
            {
                DeviceType = GetElementValue(device, "deviceType");
                FriendlyName = GetElementValue(device, "friendlyName");
                Manufacturer = GetElementValue(device, "manufacturer");
                ManufacturerUrl = GetElementValue(device, "manufacturerURL");
                ModelName = GetElementValue(device, "modelName");
                ModelDescription = GetElementValue(device, "modelDescription");
                ModelNumber = GetElementValue(device, "modelNumber");
                var udn = GetElementValue(device, "UDN");
                // Strips the "uuid:" prefix so that UDN has the same form the USN regex produces.
                UDN = udn.Replace("uuid:", "");
            }

            if (systemVersion != null)
            {
                // int.Parse throws if Major is not an integer, which stops the parse before
                // FirmwareVersion is set.
                InternalModelNumber = int.Parse(GetElementValue(systemVersion, "Major"));

                var patch = GetElementValue(systemVersion, "Patch");
                // Padding keeps the numeric comparison in IsFirmwareSupported correct: Minor "7"
                // with Patch "5" becomes "7.05" (7.05), whereas "7.5" would compare as 7.50.
                if (patch.Length == 1)
                {
                    patch = "0" + patch;
                }

                FirmwareVersion = GetElementValue(systemVersion, "Minor") + "." + patch;
            }
        }

        /// <summary>
        /// Parses each of the three headers on its own. A missing header is logged as a warning and
        /// leaves its properties unchanged, so a partial reply still yields an object.
        /// </summary>
        private void ParseUDPResponse(string response)
        {
            var match = _locationStringRegex.Match(response);
            if (match.Success)
            {
                var url = match.Groups[2].Value;

                // When the value is not an absolute URI, a placeholder URI with scheme "unknown"
                // and the raw text as its host is used instead.
                Location = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri : new UriBuilder { Scheme = "unknown", Host = url }.Uri;

                Port = Location.Port;
            }
            else
            {
                _log?.Warn("Could not extract location information from response '" + response + "'");
            }

            match = _informationStringRegex.Match(response);
            if (match.Success)
            {
                FriendlyName = match.Groups["name"].Value;
                ModelDescription = match.Groups["desc"].Value;
                // Combines the fixed prefix, the four-digit number and any suffix, then trims
                // surrounding whitespace; "1234" with suffix " X" gives the prefix followed by "
                // 1234 X".
                ModelName = ("Fritz!Box " + match.Groups["publicModelNo"].Value + match.Groups["postFix"].Value).Trim();
                InternalModelNumber = int.Parse(match.Groups["internalModelNo"].Value);
                FirmwareVersion = match.Groups["firmware"].Value;
            }
            else
            {
                _log?.Warn("Could not extract model information from response '" + response + "'");
            }

            match = _udnRegex.Match(response);
            if (match.Success)
            {
                UDN = match.Groups[1].Value;
            }
            else
            {

                _log?.Warn("Could not extract UDN information from response '" + response + "'");
            }
        }
    }
}
