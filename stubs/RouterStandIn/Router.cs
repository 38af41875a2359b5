// Stand-in for the router device: options, start/stop of its ports, web sessions and the SSDP answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace RouterStandIn
{
    public class RouterOptions
    {
        public const string Usage =
            "Options: --ip <loopback address, default 127.0.0.2> --firmware <version, e.g. 7.29 (7.10 style), 7.57 (7.50 style), 8.02 (8.x style); default 7.57>\n" +
            "         --user <name, default admin> --password <password, default secret>\n" +
            "         --http-port <80> --tr64-port <49000> --security-port <49443> --ssdp-port <1900> (0 picks a free port)\n" +
            "         --data <folder with router.json and scam-numbers.json; default: the built-in copy> --quiet";

        public IPAddress Address { get; set; } = IPAddress.Parse("127.0.0.2");
        public string Firmware { get; set; } = "7.57";
        public string User { get; set; } = "admin";
        public string Password { get; set; } = "secret";
        public int HttpPort { get; set; } = 80;
        public int Tr64Port { get; set; } = 49000;
        public int SecurityPort { get; set; } = 49443;
        public int SsdpPort { get; set; } = 1900;
        public string DataDirectory { get; set; }
        /// <summary>
        /// Receives one line per answered request; null for silence.
        /// </summary>
        public Action<string> Log { get; set; }

        public static RouterOptions Parse(string[] args)
        {
            var options = new RouterOptions { Log = Console.WriteLine };
            for (var i = 0; i < args.Length; i++)
            {
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"Missing value for {args[i]}");
                switch (args[i].ToLowerInvariant())
                {
                    case "--ip": options.Address = IPAddress.Parse(Value()); break;
                    case "--firmware": options.Firmware = Value(); break;
                    case "--user": options.User = Value(); break;
                    case "--password": options.Password = Value(); break;
                    case "--http-port": options.HttpPort = int.Parse(Value()); break;
                    case "--tr64-port": options.Tr64Port = int.Parse(Value()); break;
                    case "--security-port": options.SecurityPort = int.Parse(Value()); break;
                    case "--ssdp-port": options.SsdpPort = int.Parse(Value()); break;
                    case "--data": options.DataDirectory = Value(); break;
                    case "--quiet": options.Log = null; break;
                    default: throw new ArgumentException($"Unknown option {args[i]}");
                }
            }

            return options;
        }
    }

    /// <summary>
    /// The stand-in router: web interface (login_sid.lua, data.lua, ...), TR-064 over HTTP and HTTPS,
    /// SSDP and the scam-number list, all on one loopback address.
    /// </summary>
    public class Router : IDisposable
    {
        private static readonly TimeSpan SessionTimeout = TimeSpan.FromMinutes(20);
        private readonly Dictionary<string, DateTime> _sessions = new Dictionary<string, DateTime>();
        private readonly List<HttpServer> _servers = new List<HttpServer>();
        private Socket _ssdp;

        internal object Sync { get; } = new object();

        public RouterOptions Options { get; private set; }

        /// <summary>
        /// The in-memory state; writes through the router's interfaces show here and in the next read.
        /// </summary>
        public RouterData Data { get; private set; }

        public FirmwareFamily Family { get; private set; }

        /// <summary>
        /// Firmware as the router shows it, e.g. "154.07.57".
        /// </summary>
        public string FirmwareDisplay { get; private set; }

        /// <summary>
        /// Firmware as "major.minor", e.g. "7.57".
        /// </summary>
        public string FirmwareVersion { get; private set; }

        public DateTime StartedAt { get; private set; }

        public int HttpPort { get; private set; }
        public int Tr64Port { get; private set; }
        public int SecurityPort { get; private set; }
        public int SsdpPort { get; private set; }

        public void Start(RouterOptions options)
        {
            if (!IPAddress.IsLoopback(options.Address) || options.Address.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException("The router stand-in listens only on an IPv4 loopback address (127.x.x.x).");
            }

            Options = options;
            Data = RouterData.Load(options.DataDirectory);
            StartedAt = DateTime.Now;
            SetFirmware(options.Firmware);

            try
            {
                var web = new WebInterface(this);
                var tr64 = new Tr64Interface(this);
                HttpPort = StartServer(options.HttpPort, null, web.Handle);
                Tr64Port = StartServer(options.Tr64Port, null, tr64.Handle);
                SecurityPort = StartServer(options.SecurityPort, CreateCertificate(options.Address), tr64.Handle);
                StartSsdp();
            }
            catch
            {
                Stop();
                throw;
            }
        }

        public void Stop()
        {
            _servers.ForEach(server => server.Stop());
            _servers.Clear();
            _ssdp?.Dispose();
            _ssdp = null;
        }

        public void Dispose()
        {
            Stop();
        }

        internal string NewSession()
        {
            var bytes = new byte[8];
            RandomNumberGenerator.Fill(bytes);
            var sid = Convert.ToHexString(bytes).ToLowerInvariant();
            foreach (var expired in _sessions.Where(s => DateTime.UtcNow - s.Value > SessionTimeout).Select(s => s.Key).ToList())
            {
                _sessions.Remove(expired);
            }

            _sessions[sid] = DateTime.UtcNow;
            return sid;
        }

        /// <summary>
        /// A known, unexpired session id; each use restarts its timeout.
        /// </summary>
        internal bool IsValidSession(string sid)
        {
            if (sid == null || !_sessions.TryGetValue(sid, out var lastUse) || DateTime.UtcNow - lastUse > SessionTimeout)
            {
                return false;
            }

            _sessions[sid] = DateTime.UtcNow;
            return true;
        }

        internal static string Md5Hex(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        /// <summary>
        /// "7.57" gives the 7.50 style and "154.07.57"; the family limits are those of RouterGuard's
        /// FirmwareStrategyFactory (8.02 and 7.39).
        /// </summary>
        private void SetFirmware(string firmware)
        {
            var version = double.Parse(firmware, CultureInfo.InvariantCulture);
            var major = (int)version;
            var minor = (int)Math.Round((version - major) * 100);
            Family = version >= 8.02 ? FirmwareFamily.V8 : version >= 7.39 ? FirmwareFamily.V7_50 : FirmwareFamily.V7_10;
            FirmwareVersion = $"{major}.{minor:00}";
            FirmwareDisplay = $"{Data.InternalModelNumber}.{major:00}.{minor:00}";
        }

        private int StartServer(int port, X509Certificate2 certificate, Func<HttpRequest, HttpResponse> handler)
        {
            var server = new HttpServer(Options.Address, port, certificate, request =>
            {
                lock (Sync)
                {
                    return handler(request);
                }
            }, Options.Log);
            server.Start();
            _servers.Add(server);
            return server.Port;
        }

        private static X509Certificate2 CreateCertificate(IPAddress address)
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + address, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var alternativeNames = new SubjectAlternativeNameBuilder();
            alternativeNames.AddIpAddress(address);
            request.CertificateExtensions.Add(alternativeNames.Build());
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
        }

        private void StartSsdp()
        {
            _ssdp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _ssdp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _ssdp.Bind(new IPEndPoint(Options.Address, Options.SsdpPort));
            SsdpPort = ((IPEndPoint)_ssdp.LocalEndPoint).Port;
            try
            {
                // If joining the SSDP multicast group fails, the error is ignored, and only
                // M-SEARCH requests sent straight to the bound address get an answer.
                _ssdp.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
                    new MulticastOption(IPAddress.Parse("239.255.255.250"), Options.Address));
            }
            catch (SocketException)
            {
            }

            var socket = _ssdp;
            Task.Run(() => SsdpLoop(socket));
        }

        private void SsdpLoop(Socket socket)
        {
            var buffer = new byte[4096];
            while (true)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(buffer, ref remote);
                }
                catch (SocketException)
                {
                    if (_ssdp != socket)
                    {
                        return;
                    }

                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                var text = Encoding.ASCII.GetString(buffer, 0, length);
                if (!text.StartsWith("M-SEARCH", StringComparison.OrdinalIgnoreCase) || !IPAddress.IsLoopback(((IPEndPoint)remote).Address))
                {
                    continue;
                }

                var st = text.Split("\r\n").Select(line => line.Split(':', 2))
                    .Where(parts => parts.Length == 2 && parts[0].Trim().Equals("ST", StringComparison.OrdinalIgnoreCase))
                    .Select(parts => parts[1].Trim()).FirstOrDefault();
                // Under UPnP, a device answers ssdp:all once for each of its devices and services,
                // and answers only ST values it matches; here ssdp:all gets a single answer, and
                // any other ST is echoed back as if the device had it.
                if (string.IsNullOrEmpty(st) || st == "ssdp:all")
                {
                    st = "urn:dslforum-org:device:InternetGatewayDevice:1";
                }

                var answer = "HTTP/1.1 200 OK\r\n" +
                             $"LOCATION: http://{Options.Address}:{Tr64Port}/tr64desc.xml\r\n" +
                             $"SERVER: {Data.FriendlyName} UPnP/1.0 AVM {Data.ModelName} {FirmwareDisplay}\r\n" +
                             "CACHE-CONTROL: max-age=1800\r\n" +
                             "EXT:\r\n" +
                             $"ST: {st}\r\n" +
                             $"USN: uuid:{Data.Udn}::{st}\r\n\r\n";
                // The answer goes out at once, without the random delay up to MX seconds that UPnP
                // asks of devices.
                try
                {
                    socket.SendTo(Encoding.ASCII.GetBytes(answer), remote);
                    Options.Log?.Invoke($"{SsdpPort} M-SEARCH from {remote} -> 200");
                }
                catch (SocketException)
                {
                }
            }
        }
    }
}
