// Stand-in for the router device: the data set it answers from, loaded from data/router.json and kept in memory.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace RouterStandIn
{
    /// <summary>
    /// Answer style, chosen by firmware version with the same limits RouterGuard uses to pick its strategy.
    /// </summary>
    public enum FirmwareFamily
    {
        V7_10,
        V7_50,
        V8
    }

    public class RouterData
    {
        public string FriendlyName { get; set; }
        public string ModelName { get; set; }
        public int InternalModelNumber { get; set; }
        public string Udn { get; set; }
        public RouterSettings Settings { get; set; }
        public List<WifiNetwork> Wifi { get; set; } = new List<WifiNetwork>();
        public List<NetworkDevice> Devices { get; set; } = new List<NetworkDevice>();
        public List<LogEvent> Log { get; set; } = new List<LogEvent>();
        public List<PhoneCall> Calls { get; set; } = new List<PhoneCall>();
        public List<BarredNumber> CallBarring { get; set; } = new List<BarredNumber>();

        /// <summary>
        /// Reads a file of the data set from the given folder, or from the copy built into the assembly.
        /// </summary>
        public static string ReadText(string dataDirectory, string fileName)
        {
            if (!string.IsNullOrEmpty(dataDirectory))
            {
                return File.ReadAllText(Path.Combine(dataDirectory, fileName));
            }

            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RouterStandIn.data." + fileName);
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// The loaded data lives only in memory: writes made through the interfaces are lost when
        /// the process ends, unlike a router, which keeps its settings.
        /// </summary>
        public static RouterData Load(string dataDirectory)
        {
            return JsonSerializer.Deserialize<RouterData>(ReadText(dataDirectory, "router.json"),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }

    public class RouterSettings
    {
        public string Encryption { get; set; }
        public int EncryptionCode { get; set; }
        public bool MacFilter { get; set; }
        public bool StealthMode { get; set; }
        public bool TwoFactor { get; set; }
        public bool HttpsRemoteAccess { get; set; }
        public string HttpsPort { get; set; }
        public bool FtpsRemoteAccess { get; set; }
        public string FtpsPort { get; set; }
        public bool MyFritz { get; set; }
        public string AutoUpdateMode { get; set; }
        public bool UpdateAvailable { get; set; }
        public bool ExtendedWifiLogging { get; set; }
    }

    public class WifiNetwork
    {
        /// <summary>
        /// "2.4", "5" or "guest"; the list order gives the TR-064 service number (1, 2, 3).
        /// </summary>
        public string Band { get; set; }
        public string Ssid { get; set; }
        public bool Enabled { get; set; }
        public string Passphrase { get; set; }
        public string PreSharedKey { get; set; }
    }

    public class NetworkDevice
    {
        public string Name { get; set; }
        public string Mac { get; set; }
        public string Ip { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// "lan", "2.4", "5" or "guest".
        /// </summary>
        public string Connection { get; set; }
    }

    public class LogEvent
    {
        /// <summary>
        /// Times are stored relative to the start, and the documents turn them into dates from
        /// StartedAt, so every entry moves forward with each new start.
        /// </summary>
        public int MinutesAgo { get; set; }
        public int Id { get; set; }
        public string Group { get; set; }
        public string Message { get; set; }
    }

    public class PhoneCall
    {
        public int MinutesAgo { get; set; }
        public int Type { get; set; }
        public string Caller { get; set; }
        public string Called { get; set; }
        public string CallerNumber { get; set; }
        public string CalledNumber { get; set; }
        public string Name { get; set; }
        public string Device { get; set; }
        public string Port { get; set; }
        public string Duration { get; set; }
        public string Path { get; set; }
    }

    public class BarredNumber
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }
}
