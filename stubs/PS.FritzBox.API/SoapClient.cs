// Stand-in for the PS.FritzBox.API library: SOAP 1.1 transport for the TR-064 clients and its fault exception.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PS.FritzBox.API.SOAP
{
    public class SoapFaultException : Exception
    {
        public SoapFaultException(int errorCode, string errorDescription)
            : base($"UPnPError {errorCode}: {errorDescription}")
        {
        }
    }
}

namespace PS.FritzBox.API
{
    using PS.FritzBox.API.SOAP;

    internal class SoapClient
    {
        private static readonly XNamespace SoapEnvelope = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly string _baseUrl;
        private readonly string _serviceType;
        private readonly string _controlUrl;
        private readonly int _timeout;
        private readonly NetworkCredential _credential;

        public SoapClient(string baseUrl, string serviceType, string controlUrl, int timeout, string user, string password)
        {
            _baseUrl = baseUrl;
            _serviceType = serviceType;
            _controlUrl = controlUrl;
            _timeout = timeout;
            _credential = user == null && password == null ? null : new NetworkCredential(user ?? string.Empty, password ?? string.Empty);
        }

        /// <summary>
        /// Sends one action and returns the out arguments of the action response by local name.
        /// </summary>
        public async Task<Dictionary<string, string>> InvokeAsync(string action, params (string Name, string Value)[] arguments)
        {
            XNamespace u = _serviceType;
            var envelope = new XElement(SoapEnvelope + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", SoapEnvelope),
                new XAttribute(SoapEnvelope + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"),
                new XElement(SoapEnvelope + "Body",
                    new XElement(u + action,
                        new XAttribute(XNamespace.Xmlns + "u", u),
                        arguments.Select(a => new XElement(a.Name, a.Value ?? string.Empty)))));
            var body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting);

            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            };
            if (_credential != null)
            {
                handler.Credentials = _credential;
            }

            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(_timeout) })
            using (var request = new HttpRequestMessage(HttpMethod.Post, new UriBuilder(new Uri(_baseUrl)) { Path = _controlUrl, Query = string.Empty }.Uri))
            {
                request.Headers.TryAddWithoutValidation("SOAPACTION", $"\"{_serviceType}#{action}\"");
                request.Content = new StringContent(body, Encoding.UTF8);
                request.Content.Headers.Remove("Content-Type");
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "text/xml; charset=\"utf-8\"");

                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        ThrowIfFault(content);
                    }

                    response.EnsureSuccessStatusCode();

                    var actionResponse = XDocument.Parse(content).Root
                        ?.Elements().FirstOrDefault(e => e.Name.LocalName == "Body")
                        ?.Elements().FirstOrDefault();
                    if (actionResponse == null || actionResponse.Name.LocalName != action + "Response")
                    {
                        throw new HttpRequestException($"No {action}Response in the answer of {_controlUrl}");
                    }

                    var result = new Dictionary<string, string>();
                    foreach (var element in actionResponse.Elements())
                    {
                        result[element.Name.LocalName] = element.Value;
                    }

                    return result;
                }
            }
        }

        private static void ThrowIfFault(string content)
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(content);
            }
            catch (Exception)
            {
                return;
            }

            var fault = document.Descendants().FirstOrDefault(e => e.Name.LocalName == "Fault");
            if (fault == null)
            {
                return;
            }

            var code = fault.Descendants().FirstOrDefault(e => e.Name.LocalName == "errorCode")?.Value;
            var description = fault.Descendants().FirstOrDefault(e => e.Name.LocalName == "errorDescription")?.Value
                              ?? fault.Descendants().FirstOrDefault(e => e.Name.LocalName == "faultstring")?.Value;
            throw new SoapFaultException(int.TryParse(code, out var errorCode) ? errorCode : 0, description);
        }

        internal static int ToInt(string value)
        {
            return int.TryParse(value, out var result) ? result : 0;
        }

        internal static bool ToBool(string value)
        {
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        internal static string Get(Dictionary<string, string> values, string name)
        {
            return values.TryGetValue(name, out var value) ? value : null;
        }
    }
}
