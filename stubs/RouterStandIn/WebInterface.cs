// Stand-in for the router device: its web interface on port 80 (login_sid.lua, data.lua pages, call list, messages) and the scam-number list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace RouterStandIn
{
    internal class WebInterface
    {
        /// <summary>
        /// Path of RouterGuard's scam-number endpoint (Constants.ScamNumberEndpoint), served here.
        /// </summary>
        public const string ScamNumberPath = "/rog-sn";

        private const string NoSession = "0000000000000000";
        private const string DownloadPrefix = "/download.lua?path=";
        private readonly Router _router;
        private readonly List<string> _challenges = new List<string>();

        public WebInterface(Router router)
        {
            _router = router;
        }

        public HttpResponse Handle(HttpRequest request)
        {
            switch (request.Path)
            {
                case "/login_sid.lua":
                    return Login(request);
                case "/data.lua" when request.Method == "POST":
                    return DataLua(request);
                case "/fon_num/foncalls_list.lua":
                    return ClearCalls(request);
                case "/lua/photo.lua":
                    return Photo(request);
                case ScamNumberPath:
                    return HttpResponse.Text(RouterData.ReadText(_router.Options.DataDirectory, "scam-numbers.json"), "application/json; charset=utf-8");
                case "/":
                    return HttpResponse.Text($"<!DOCTYPE html><html><head><title>{_router.Data.ModelName}</title></head><body><h1>{_router.Data.ModelName}</h1><p>FRITZ!OS {_router.FirmwareVersion}</p></body></html>", "text/html; charset=utf-8");
                default:
                    return HttpResponse.NotFound();
            }
        }

        /// <summary>
        /// Challenge-response login: response = challenge + "-" + md5(UTF-16LE(challenge + "-" + password)).
        /// A refused login gets the SID of zeros.
        /// </summary>
        private HttpResponse Login(HttpRequest request)
        {
            var sid = NoSession;
            var requestSid = request.Param("sid");
            var response = request.Param("response");
            if (request.Param("logout") != null && requestSid != null)
            {
                _router.EndSession(requestSid);
            }
            else if (response != null)
            {
                var parts = response.Split('-', 2);
                if (parts.Length == 2 && _challenges.Remove(parts[0]) && request.Param("username") == _router.Options.User &&
                    parts[1].Equals(Router.Md5Hex(Encoding.Unicode.GetBytes(parts[0] + "-" + _router.Options.Password)), StringComparison.OrdinalIgnoreCase))
                {
                    sid = _router.NewSession();
                }
            }
            else if (_router.IsValidSession(requestSid))
            {
                sid = requestSid;
            }

            var challenge = Convert.ToHexString(Guid.NewGuid().ToByteArray(), 0, 4).ToLowerInvariant();
            _challenges.Add(challenge);
            if (_challenges.Count > 100)
            {
                _challenges.RemoveAt(0);
            }

            var rights = sid == NoSession
                ? new XElement("Rights")
                : new XElement("Rights", new[] { "Dial", "App", "HomeAuto", "BoxAdmin", "Phone", "NAS" }
                    .SelectMany(name => new[] { new XElement("Name", name), new XElement("Access", 2) }));
            return Xml(new XElement("SessionInfo",
                new XElement("SID", sid),
                new XElement("Challenge", challenge),
                new XElement("BlockTime", 0),
                rights,
                new XElement("Users", new XElement("User", new XAttribute("last", 1), _router.Options.User))));
        }

        /// <summary>
        /// An unknown or expired SID is sent back to the start page, as the box does.
        /// </summary>
        private HttpResponse DataLua(HttpRequest request)
        {
            var sid = request.Param("sid");
            if (!_router.IsValidSession(sid))
            {
                return HttpResponse.Redirect("/");
            }

            var page = request.Param("page");
            object data;
            switch (page)
            {
                case "info": data = Info(); break;
                case "secCheck": data = SecCheck(); break;
                case "mfSet": data = MfSet(); break;
                case "log": data = Log(); break;
                case "wSet": data = WSet(); break;
                case "wGuest": data = WGuest(); break;
                case "netDev": data = NetDev(); break;
                default: return HttpResponse.NotFound();
            }

            return Json(Envelope(page, sid, data));
        }

        private HttpResponse ClearCalls(HttpRequest request)
        {
            var sid = request.Param("sid");
            if (!_router.IsValidSession(sid))
            {
                return HttpResponse.Redirect("/");
            }

            if (request.Param("clear") != null)
            {
                _router.Data.Calls.Clear();
            }

            return Json(Envelope("foncalls_list", sid, new { calls = _router.Data.Calls.Count }));
        }

        /// <summary>
        /// A message recording: myabfile is the call's path without "/download.lua?path=".
        /// </summary>
        private HttpResponse Photo(HttpRequest request)
        {
            if (!_router.IsValidSession(request.Param("sid")))
            {
                return HttpResponse.Forbidden();
            }

            var file = request.Param("myabfile");
            if (string.IsNullOrEmpty(file) || !_router.Data.Calls.Any(call => call.Path == DownloadPrefix + file))
            {
                return HttpResponse.NotFound();
            }

            return new HttpResponse { ContentType = "audio/x-wav", Body = Recording() };
        }

        private object Envelope(string page, string sid, object data)
        {
            return new
            {
                pid = page,
                hide = new { shareUsb = true, liveTv = true, faxSet = true, dectRdio = true, dectMail = true, mobile = true, rrd = false, ssoSet = false },
                time = Array.Empty<string>(),
                timeTillLogout = "1200",
                data,
                sid
            };
        }

        private object Info()
        {
            var settings = _router.Data.Settings;
            return new
            {
                naslink = "nas",
                fritzos = new
                {
                    Productname = _router.Data.ModelName,
                    NoPwd = false,
                    nspver = _router.FirmwareVersion,
                    isLabor = false,
                    isUpdateAvail = settings.UpdateAvailable,
                    showUpdate = settings.UpdateAvailable,
                    FirmwareSigned = true,
                    boxDate = DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy", CultureInfo.InvariantCulture)
                },
                webdav = "1",
                MANUAL_URL = "https://avm.de/service/handbuecher/",
                AVM_URL = "https://avm.de",
                language = "de",
                usbconnect = "0",
                SERVICEPORTAL_URL = "https://avm.de/service/",
                comfort = new { func = Array.Empty<object>(), anyComfort = false },
                NEWSLETTER_URL = "https://avm.de/newsletter/"
            };
        }

        /// <summary>
        /// 7.10 style reports the Wi-Fi encryption as a code (data.wlan.access.encryption.enc), later
        /// styles as a name (data.wlan.access.encryption).
        /// </summary>
        private object SecCheck()
        {
            var settings = _router.Data.Settings;
            var services = new List<object>();
            if (settings.HttpsRemoteAccess)
            {
                services.Add(new { type = "HTTPS", description = "FRITZ!Box-Oberfläche", externPort = settings.HttpsPort, active = true });
            }

            if (settings.FtpsRemoteAccess)
            {
                services.Add(new { type = "FTPS", description = "FTP", externPort = settings.FtpsPort, active = true });
            }

            object encryption = _router.Family == FirmwareFamily.V7_10
                ? new { enc = settings.EncryptionCode, name = settings.Encryption }
                : settings.Encryption;
            return new
            {
                vcs = new[]
                {
                    new
                    {
                        visible = true,
                        idx = "1",
                        dsliface = new[] { "internet" },
                        connections = Array.Empty<object>(),
                        ports = Array.Empty<object>(),
                        services,
                        filters = new { stealthMode = settings.StealthMode, netBios = true, smtp = false, wpad = true, teredo = true }
                    }
                },
                homenet = new { services = Array.Empty<object>() },
                pwd = new { authMode = "user", twoFactor = settings.TwoFactor },
                sushService = false,
                wlan = new { access = new { macFilter = settings.MacFilter, encryption } }
            };
        }

        /// <summary>
        /// 7.10 style has data.mfEnabled only; later styles also carry data.vcs[0].myfritz.isActive,
        /// the path their strategy reads.
        /// </summary>
        private object MfSet()
        {
            var settings = _router.Data.Settings;
            var data = new Dictionary<string, object>
            {
                ["mfEnabled"] = settings.MyFritz,
                ["httpsEnabled"] = settings.HttpsRemoteAccess,
                ["httpsPort"] = int.Parse(settings.HttpsPort, CultureInfo.InvariantCulture),
                ["letsencryptEnabled"] = true,
                ["mfEmail"] = "admin@example.org",
                ["mfState"] = settings.MyFritz ? 1 : 0,
                ["syncState"] = 0,
                ["isPrivateIp"] = false,
                ["opmode"] = "opmode_standard",
                ["dyndnsAddr"] = "abcdef123456.myfritz.net"
            };
            if (_router.Family != FirmwareFamily.V7_10)
            {
                data["vcs"] = new[] { new { myfritz = new { isActive = settings.MyFritz } } };
            }

            return data;
        }

        /// <summary>
        /// 7.10 style: each entry an array of six strings [date, time, message, id, group, help link];
        /// later styles: objects. The 8.x strategy reads only data.wlan here and takes its entries
        /// from the TR-064 device log.
        /// </summary>
        private object Log()
        {
            var entries = _router.Data.Log.OrderBy(entry => entry.MinutesAgo).Select(entry =>
            {
                var time = _router.StartedAt.AddMinutes(-entry.MinutesAgo);
                var date = time.ToString("dd.MM.yy", CultureInfo.InvariantCulture);
                var clock = time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                var link = $"/help/help.lua?helppage=log_{entry.Id}";
                return _router.Family == FirmwareFamily.V7_10
                    ? new[] { date, clock, entry.Message, entry.Id.ToString(CultureInfo.InvariantCulture), entry.Group, link }
                    : (object)new { date, time = clock, msg = entry.Message, id = entry.Id, group = entry.Group, helplink = link, nohelp = 0 };
            }).ToList();
            return new
            {
                log = entries,
                filter = "0",
                timestamp = (int)new DateTimeOffset(_router.StartedAt).ToUnixTimeSeconds(),
                wlan = _router.Data.Settings.ExtendedWifiLogging,
                wlanGuestPushmail = false
            };
        }

        /// <summary>
        /// The main Wi-Fi (first network) with its known Wi-Fi devices; 7.10 style names the bands
        /// "24ghz"/"5ghz", later styles "ghz24"/"ghz5".
        /// </summary>
        private object WSet()
        {
            var main = _router.Data.Wifi.FirstOrDefault(wifi => wifi.Band != "guest");
            var old = _router.Family == FirmwareFamily.V7_10;
            var devices = _router.Data.Devices.Where(device => device.Connection != "lan").Select(device => new
            {
                name = device.Name,
                type = device.Connection == "guest" ? "guest" : "wlan",
                ip = device.Ip,
                mac = device.Mac,
                bands = new Dictionary<string, object>
                {
                    [device.Connection == "5" ? (old ? "5ghz" : "ghz5") : (old ? "24ghz" : "ghz24")] = new { mac = device.Mac }
                }
            }).ToList();
            return new { wlanSettings = new { ssid = main?.Ssid, psk = main?.Passphrase, isEnabled = main?.Enabled ?? false, knownWlanDevices = devices } };
        }

        private object WGuest()
        {
            var guest = _router.Data.Wifi.FirstOrDefault(wifi => wifi.Band == "guest");
            return new { guestAccess = guest == null ? null : new { ssid = guest.Ssid, psk = guest.Passphrase, isEnabled = guest.Enabled ? "1" : "0" } };
        }

        /// <summary>
        /// 7.10 style sends ipv4/ipv6 as plain strings (RouterGuard's "OLD" shape), later styles as objects.
        /// </summary>
        private object NetDev()
        {
            var old = _router.Family == FirmwareFamily.V7_10;
            object Device(NetworkDevice device, int index) => new
            {
                UID = "landevice" + (index + 1),
                mac = device.Mac,
                type = device.Connection == "lan" ? "ethernet" : "wlan",
                name = device.Name,
                port = device.Connection == "lan" ? "LAN 1" : "WLAN",
                ipv4 = old ? device.Ip : (object)new { addrtype = "IPv4", ip = device.Ip },
                ipv6 = old ? string.Empty : (object)new { addrtype = "IPv6", ip = string.Empty }
            };
            var devices = _router.Data.Devices.Select((device, index) => (device, item: Device(device, index))).ToList();
            return new
            {
                initial = false,
                ipclient = false,
                isrepeater = false,
                ispowerline = false,
                nexusclient = false,
                titledeviceadd = "Gerät hinzufügen",
                titledevicedel = "Gerät entfernen",
                backToPage = "/net/network.lua",
                fbox_title = _router.Data.FriendlyName,
                fbox = new { name = _router.Data.FriendlyName, ipv4 = "192.168.178.1" },
                fbox_other = Array.Empty<object>(),
                active = devices.Where(d => d.device.Active).Select(d => d.item).ToList(),
                passive = devices.Where(d => !d.device.Active).Select(d => d.item).ToList()
            };
        }

        /// <summary>
        /// Half a second of a 440 Hz tone as 8 kHz 8-bit mono WAV.
        /// </summary>
        private static byte[] Recording()
        {
            const int rate = 8000;
            var samples = new byte[rate / 2];
            for (var i = 0; i < samples.Length; i++)
            {
                samples[i] = (byte)(128 + 60 * Math.Sin(2 * Math.PI * 440 * i / rate));
            }

            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            writer.Write("RIFF"u8);
            writer.Write(36 + samples.Length);
            writer.Write("WAVEfmt "u8);
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            writer.Write(rate);
            writer.Write((short)1);
            writer.Write((short)8);
            writer.Write("data"u8);
            writer.Write(samples.Length);
            writer.Write(samples);
            writer.Flush();
            return stream.ToArray();
        }

        private static HttpResponse Json(object value)
        {
            return HttpResponse.Text(JsonSerializer.Serialize(value), "application/json; charset=utf-8");
        }

        private static HttpResponse Xml(XElement element)
        {
            return HttpResponse.Xml("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + element.ToString(SaveOptions.DisableFormatting));
        }
    }
}
