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
    /// <summary>
    /// Answers HTTP requests the way the router's web interface does: Handle routes by path to the
    /// login, the data.lua pages, clearing the call list, message audio, or the scam-number JSON
    /// read from the data directory. Login issues a fresh challenge on every call and keeps at most
    /// the last 100. A challenge is removed when it is checked, before the user and hash are
    /// compared, so each challenge serves one attempt even when that attempt fails. Every other
    /// route first checks the SID with Router. Page data comes from Router.Data, shaped for the
    /// firmware family, wrapped in the pid/hide/data/sid envelope and serialized to JSON.
    /// </summary>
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
            if (response != null)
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

            return HttpResponse.Xml(new XElement("SessionInfo",
                new XElement("SID", sid),
                new XElement("Challenge", challenge),
                new XElement("Users", new XElement("User", _router.Options.User))));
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

            return HttpResponse.Text(string.Empty);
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

        private static object Envelope(string page, string sid, object data)
        {
            return new { pid = page, hide = new { }, data, sid };
        }

        private object Info()
        {
            return new { fritzos = new { isUpdateAvail = _router.Data.Settings.UpdateAvailable } };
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
                services.Add(new { type = "HTTPS", description = "FRITZ!Box-Oberfläche", externPort = settings.HttpsPort });
            }

            if (settings.FtpsRemoteAccess)
            {
                services.Add(new { type = "FTPS", description = "FTP", externPort = settings.FtpsPort });
            }

            object encryption = _router.Family == FirmwareFamily.V7_10
                ? new { enc = settings.EncryptionCode }
                : settings.Encryption;
            return new
            {
                vcs = new[] { new { visible = true, services, filters = new { stealthMode = settings.StealthMode } } },
                pwd = new { twoFactor = settings.TwoFactor },
                wlan = new { access = new { macFilter = settings.MacFilter, encryption } }
            };
        }

        /// <summary>
        /// 7.10 style has data.mfEnabled only; later styles also carry data.vcs[0].myfritz.isActive,
        /// the path their strategy reads.
        /// </summary>
        private object MfSet()
        {
            var myFritz = _router.Data.Settings.MyFritz;
            return _router.Family == FirmwareFamily.V7_10
                ? new { mfEnabled = myFritz }
                : new { mfEnabled = myFritz, vcs = new[] { new { myfritz = new { isActive = myFritz } } } };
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
                    : (object)new { date, time = clock, msg = entry.Message, id = entry.Id, helplink = link };
            }).ToList();
            return new { log = entries, wlan = _router.Data.Settings.ExtendedWifiLogging };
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
                type = device.Connection == "guest" ? "guest" : "wlan",
                ip = device.Ip,
                mac = device.Mac,
                bands = new Dictionary<string, object>
                {
                    [device.Connection == "5" ? (old ? "5ghz" : "ghz5") : (old ? "24ghz" : "ghz24")] = new { mac = device.Mac }
                }
            }).ToList();
            return new { wlanSettings = new { ssid = main?.Ssid, psk = main?.Passphrase, knownWlanDevices = devices } };
        }

        private object WGuest()
        {
            var guest = _router.Data.Wifi.FirstOrDefault(wifi => wifi.Band == "guest");
            return new { guestAccess = guest == null ? null : new { ssid = guest.Ssid, psk = guest.Passphrase } };
        }

        /// <summary>
        /// 7.10 style sends ipv4 as a plain string (RouterGuard's "OLD" shape), later styles as objects.
        /// </summary>
        private object NetDev()
        {
            var old = _router.Family == FirmwareFamily.V7_10;
            List<object> Devices(bool active) => _router.Data.Devices.Where(device => device.Active == active).Select(device => (object)new
            {
                mac = device.Mac,
                name = device.Name,
                ipv4 = old ? device.Ip : (object)new { ip = device.Ip }
            }).ToList();
            return new { active = Devices(true), passive = Devices(false) };
        }

        /// <summary>
        /// Half a second of a 440 Hz tone as 8 kHz 8-bit mono WAV.
        /// </summary>
        private static byte[] Recording()
        {
            // Every call with a known myabfile gets this same fixed tone, whereas the real device
            // sends the recording made for that call.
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
    }
}
