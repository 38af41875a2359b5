// Stand-in for the router device: its TR-064 interface (description, SOAP actions with Digest auth, call list, phone book and device log documents).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace RouterStandIn
{
    internal class Tr64Interface
    {
        private const string Realm = "F!Box SOAP-Auth";
        private const string CallBarringBookId = "258";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// Control URL to service type, as listed in tr64desc.xml.
        /// </summary>
        private static readonly Dictionary<string, string> Services = new Dictionary<string, string>
        {
            ["/upnp/control/deviceinfo"] = "urn:dslforum-org:service:DeviceInfo:1",
            ["/upnp/control/userif"] = "urn:dslforum-org:service:UserInterface:1",
            ["/upnp/control/wlanconfig1"] = "urn:dslforum-org:service:WLANConfiguration:1",
            ["/upnp/control/wlanconfig2"] = "urn:dslforum-org:service:WLANConfiguration:2",
            ["/upnp/control/wlanconfig3"] = "urn:dslforum-org:service:WLANConfiguration:3",
            ["/upnp/control/hosts"] = "urn:dslforum-org:service:Hosts:1",
            ["/upnp/control/x_contact"] = "urn:dslforum-org:service:X_AVM-DE_OnTel:1"
        };

        private readonly Router _router;
        private readonly List<string> _nonces = new List<string>();

        public Tr64Interface(Router router)
        {
            _router = router;
        }

        public HttpResponse Handle(HttpRequest request)
        {
            switch (request.Path)
            {
                case "/tr64desc.xml":
                    return HttpResponse.Xml(Description());
                case "/calllist.lua":
                    return _router.IsValidSession(request.Param("sid")) ? HttpResponse.Xml(CallList()) : HttpResponse.Forbidden();
                case "/phonebook.lua":
                    return _router.IsValidSession(request.Param("sid")) ? HttpResponse.Xml(CallBarringBook()) : HttpResponse.Forbidden();
                case "/devicelog.lua":
                    return _router.IsValidSession(request.Param("sid")) ? HttpResponse.Xml(DeviceLog()) : HttpResponse.Forbidden();
            }

            return request.Method == "POST" && Services.ContainsKey(request.Path) ? Control(request) : HttpResponse.NotFound();
        }

        private HttpResponse Control(HttpRequest request)
        {
            XElement action = null;
            try
            {
                action = XDocument.Parse(request.Body).Root.Element(Soap + "Body").Elements().First();
            }
            catch (Exception)
            {
            }

            // Authentication comes first: a client such as curl sends its first Digest request without a body.
            var serviceType = Services[request.Path];
            var name = action?.Name.LocalName;
            if (!(name == "GetSecurityPort" && request.Path == "/upnp/control/deviceinfo") && !IsAuthorized(request))
            {
                var nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                _nonces.Add(nonce);
                if (_nonces.Count > 200)
                {
                    _nonces.RemoveAt(0);
                }

                var challenge = HttpResponse.Text("<html><body><h1>401 Unauthorized</h1></body></html>", "text/html", 401);
                challenge.Headers["WWW-Authenticate"] = $"Digest realm=\"{Realm}\", nonce=\"{nonce}\", qop=\"auth\", algorithm=MD5";
                return challenge;
            }

            if (action == null)
            {
                return HttpResponse.Text("Bad Request", status: 400);
            }

            XNamespace u = serviceType;
            try
            {
                // If the action element's namespace does not match the service type of the control
                // URL, the request is refused with UPnP error 401, Invalid Action.
                if (action.Name.NamespaceName != serviceType)
                {
                    throw new SoapError(401, "Invalid Action");
                }

                var arguments = action.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                var result = Invoke(request.Path, name, arguments);
                return HttpResponse.Xml(Envelope(new XElement(u + (name + "Response"), new XAttribute(XNamespace.Xmlns + "u", serviceType),
                    result.Select(r => new XElement(r.Name, r.Value)))));
            }
            catch (SoapError error)
            {
                XNamespace control = "urn:dslforum-org:control-1-0";
                return HttpResponse.Xml(Envelope(new XElement(Soap + "Fault",
                    new XElement("faultcode", "s:Client"),
                    new XElement("faultstring", "UPnPError"),
                    new XElement("detail", new XElement(control + "UPnPError",
                        new XElement(control + "errorCode", error.Code),
                        new XElement(control + "errorDescription", error.Message))))), 500);
            }
        }

        /// <summary>
        /// RFC 2617 Digest, MD5, with or without qop=auth, against the configured user and password.
        /// </summary>
        private bool IsAuthorized(HttpRequest request)
        {
            if (!request.Headers.TryGetValue("Authorization", out var header) || !header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var values = Regex.Matches(header.Substring(7), @"([\w-]+)\s*=\s*(?:""([^""]*)""|([^\s,]*))")
                .GroupBy(m => m.Groups[1].Value.ToLowerInvariant())
                .ToDictionary(g => g.Key, g => g.First().Groups[2].Success ? g.First().Groups[2].Value : g.First().Groups[3].Value);
            string Value(string key) => values.TryGetValue(key, out var value) ? value : string.Empty;
            if (!_nonces.Contains(Value("nonce")) || Value("username") != _router.Options.User)
            {
                return false;
            }

            string Md5(string text) => Router.Md5Hex(Encoding.UTF8.GetBytes(text));
            var ha1 = Md5($"{_router.Options.User}:{Realm}:{_router.Options.Password}");
            var ha2 = Md5($"{request.Method}:{Value("uri")}");
            var expected = values.ContainsKey("qop")
                ? Md5($"{ha1}:{Value("nonce")}:{Value("nc")}:{Value("cnonce")}:{Value("qop")}:{ha2}")
                : Md5($"{ha1}:{Value("nonce")}:{ha2}");
            return expected.Equals(Value("response"), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only the actions handled below exist here; every other action falls through to UPnP
        /// error 401, Invalid Action, even where the real service offers it.
        /// </summary>
        private List<(string Name, string Value)> Invoke(string path, string action, Dictionary<string, string> arguments)
        {
            var data = _router.Data;
            string Argument(string key) => arguments.TryGetValue(key, out var value) ? value : throw new SoapError(402, "Invalid Args");
            var securityBase = $"https://{_router.Options.Address}:{_router.SecurityPort}";
            switch (path, action)
            {
                case ("/upnp/control/deviceinfo", "GetSecurityPort"):
                    return new() { ("NewSecurityPort", _router.SecurityPort.ToString(CultureInfo.InvariantCulture)) };
                case ("/upnp/control/deviceinfo", "X_AVM-DE_GetDeviceLogPath"):
                    return new() { ("NewDeviceLogPath", "/devicelog.lua?sid=" + _router.NewSession()) };
                case ("/upnp/control/userif", "X_AVM-DE_GetInfo"):
                    // This answer carries only the auto-update mode; the router's UserInterface
                    // X_AVM-DE_GetInfo action returns further arguments as well.
                    return new() { ("NewX_AVM-DE_AutoUpdateMode", data.Settings.AutoUpdateMode) };
                case ("/upnp/control/hosts", "X_AVM-DE_GetInfo"):
                    return new()
                    {
                        ("NewX_AVM-DE_FriendlynameMinChars", "1"),
                        ("NewX_AVM-DE_FriendlynameMaxChars", "63"),
                        ("NewX_AVM-DE_HostnameAllowedChars", "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-")
                    };
                case ("/upnp/control/hosts", "X_AVM-DE_SetHostNameByMACAddress"):
                    var device = data.Devices.FirstOrDefault(d => d.Mac.Equals(Argument("NewMACAddress"), StringComparison.OrdinalIgnoreCase))
                                 ?? throw new SoapError(714, "NoSuchEntryInArray");
                    device.Name = Argument("NewHostName");
                    return new();
                case ("/upnp/control/x_contact", "GetCallList"):
                    return new() { ("NewCallListURL", $"{securityBase}/calllist.lua?sid={_router.NewSession()}") };
                case ("/upnp/control/x_contact", "GetCallBarringList"):
                    return new() { ("NewPhonebookURL", $"{securityBase}/phonebook.lua?sid={_router.NewSession()}&pbid={CallBarringBookId}") };
                case ("/upnp/control/x_contact", "SetCallBarringEntry"):
                    return new() { ("NewPhonebookEntryUniqueID", SetCallBarringEntry(Argument("NewPhonebookEntryData")).ToString(CultureInfo.InvariantCulture)) };
                case ("/upnp/control/x_contact", "DeleteCallBarringEntryUID"):
                    if (data.CallBarring.RemoveAll(entry => entry.Id.ToString(CultureInfo.InvariantCulture) == Argument("NewPhonebookEntryUniqueID")) == 0)
                    {
                        throw new SoapError(714, "NoSuchEntryInArray");
                    }

                    return new();
            }

            if (path.StartsWith("/upnp/control/wlanconfig", StringComparison.Ordinal))
            {
                var index = int.Parse(path.Substring(path.Length - 1), CultureInfo.InvariantCulture) - 1;
                var wifi = index < data.Wifi.Count ? data.Wifi[index] : throw new SoapError(401, "Invalid Action");
                switch (action)
                {
                    case "GetInfo":
                        // WLANConfiguration GetInfo returns only NewEnable and NewSSID here, while
                        // a TR-064 device also reports arguments such as status, channel and
                        // beacon type.
                        return new() { ("NewEnable", wifi.Enabled ? "1" : "0"), ("NewSSID", wifi.Ssid) };
                    case "SetEnable":
                        wifi.Enabled = Argument("NewEnable") == "1";
                        return new();
                    case "GetSecurityKeys":
                        return new() { ("NewPreSharedKey", wifi.PreSharedKey), ("NewKeyPassphrase", wifi.Passphrase) };
                    case "SetSecurityKeys":
                        // The bands of the main Wi-Fi share one key; the guest Wi-Fi has its own.
                        foreach (var network in data.Wifi.Where(w => w == wifi || (w.Band != "guest" && wifi.Band != "guest")))
                        {
                            network.Passphrase = Argument("NewKeyPassphrase");
                            network.PreSharedKey = arguments.TryGetValue("NewPreSharedKey", out var key) ? key : string.Empty;
                        }

                        return new();
                }
            }

            throw new SoapError(401, "Invalid Action");
        }

        /// <summary>
        /// Adds a &lt;contact&gt; to the call-barring list.
        /// </summary>
        private int SetCallBarringEntry(string contactXml)
        {
            XElement contact;
            try
            {
                contact = XDocument.Parse(contactXml).Root;
            }
            catch (Exception)
            {
                throw new SoapError(402, "Invalid Args");
            }

            string Find(string name) => contact.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
            var number = Find("number");
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new SoapError(402, "Invalid Args");
            }

            var entries = _router.Data.CallBarring;
            // The new id is one more than the highest existing id, or 1 for an empty list; for
            // example, ids 1 and 4 give 5.
            var entry = new BarredNumber { Id = entries.Count == 0 ? 1 : entries.Max(e => e.Id) + 1, Name = Find("realName") ?? string.Empty, Number = number };
            entries.Add(entry);
            return entry.Id;
        }

        private XElement Description()
        {
            XNamespace ns = "urn:dslforum-org:device-1-0";
            var data = _router.Data;
            var parts = _router.FirmwareDisplay.Split('.');
            // HW 226 and build number 100000 are fixed values, whatever firmware is set; a real
            // device reports its own hardware and build.
            return new XElement(ns + "root",
                new XElement(ns + "specVersion", new XElement(ns + "major", 1), new XElement(ns + "minor", 0)),
                new XElement(ns + "systemVersion",
                    new XElement(ns + "HW", 226),
                    new XElement(ns + "Major", parts[0]),
                    new XElement(ns + "Minor", int.Parse(parts[1], CultureInfo.InvariantCulture)),
                    new XElement(ns + "Patch", int.Parse(parts[2], CultureInfo.InvariantCulture)),
                    new XElement(ns + "Buildnumber", 100000),
                    new XElement(ns + "Display", _router.FirmwareDisplay)),
                new XElement(ns + "device",
                    new XElement(ns + "deviceType", "urn:dslforum-org:device:InternetGatewayDevice:1"),
                    new XElement(ns + "friendlyName", data.FriendlyName),
                    new XElement(ns + "manufacturer", "AVM"),
                    new XElement(ns + "manufacturerURL", "http://www.avm.de"),
                    new XElement(ns + "modelDescription", data.ModelName),
                    new XElement(ns + "modelName", data.ModelName),
                    new XElement(ns + "modelNumber", "avm"),
                    new XElement(ns + "modelURL", "http://www.avm.de"),
                    new XElement(ns + "UDN", "uuid:" + data.Udn),
                    new XElement(ns + "serviceList", Services.Select(service => new XElement(ns + "service",
                        new XElement(ns + "serviceType", service.Value),
                        new XElement(ns + "serviceId", service.Value.Replace(":service:", ":serviceId:")),
                        new XElement(ns + "controlURL", service.Key),
                        new XElement(ns + "eventSubURL", service.Key.Replace("/control/", "/event/")),
                        new XElement(ns + "SCPDURL", "/" + service.Key.Substring("/upnp/control/".Length) + "SCPD.xml")))),
                    new XElement(ns + "presentationURL", $"http://{_router.Options.Address}")));
        }

        private XElement CallList()
        {
            return new XElement("root",
                new XElement("timestamp", DateTimeOffset.Now.ToUnixTimeSeconds()),
                _router.Data.Calls.OrderBy(call => call.MinutesAgo).Select(call => new XElement("Call",
                    new XElement("Type", call.Type),
                    new XElement("Caller", call.Caller),
                    new XElement("Called", call.Called),
                    // Incoming calls carry only CalledNumber (own number), outgoing ones only CallerNumber.
                    string.IsNullOrEmpty(call.CalledNumber) ? null : new XElement("CalledNumber", call.CalledNumber),
                    string.IsNullOrEmpty(call.CallerNumber) ? null : new XElement("CallerNumber", call.CallerNumber),
                    new XElement("Name", call.Name),
                    new XElement("Device", call.Device),
                    new XElement("Port", call.Port),
                    new XElement("Date", _router.StartedAt.AddMinutes(-call.MinutesAgo).ToString("dd.MM.yy HH:mm", CultureInfo.InvariantCulture)),
                    new XElement("Duration", call.Duration),
                    new XElement("Path", call.Path))));
        }

        private XElement CallBarringBook()
        {
            return new XElement("phonebooks", new XElement("phonebook",
                _router.Data.CallBarring.Select(entry => new XElement("contact",
                    new XElement("person", new XElement("realName", entry.Name)),
                    new XElement("telephony", new XElement("number", entry.Number)),
                    new XElement("uniqueid", entry.Id)))));
        }

        private XElement DeviceLog()
        {
            return new XElement("DeviceLog", _router.Data.Log.OrderBy(entry => entry.MinutesAgo).Select(entry =>
            {
                var time = _router.StartedAt.AddMinutes(-entry.MinutesAgo);
                return new XElement("Event",
                    new XElement("id", entry.Id),
                    new XElement("group", entry.Group),
                    new XElement("date", time.ToString("dd.MM.yy", CultureInfo.InvariantCulture)),
                    new XElement("time", time.ToString("HH:mm:ss", CultureInfo.InvariantCulture)),
                    new XElement("msg", entry.Message));
            }));
        }

        private static XElement Envelope(XElement content)
        {
            return new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(Soap + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"),
                new XElement(Soap + "Body", content));
        }

        private class SoapError : Exception
        {
            public int Code { get; }

            public SoapError(int code, string description) : base(description)
            {
                Code = code;
            }
        }
    }
}
