// Stand-in for the router device: a minimal HTTP/1.1 server over TcpListener (optionally TLS) serving all its TCP ports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RouterStandIn
{
    internal class HttpRequest
    {
        public string Method { get; set; }
        /// <summary>
        /// Path with repeated leading slashes folded into one.
        /// </summary>
        public string Path { get; set; }
        public Dictionary<string, string> Query { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Form { get; set; } = new Dictionary<string, string>();
        public string Body { get; set; } = string.Empty;

        /// <summary>
        /// A form field, else a query parameter, else null.
        /// </summary>
        public string Param(string name)
        {
            return Form.TryGetValue(name, out var value) || Query.TryGetValue(name, out value) ? value : null;
        }

        public static Dictionary<string, string> ParseUrlEncoded(string text)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in (text ?? string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var key = index < 0 ? pair : pair.Substring(0, index);
                var value = index < 0 ? string.Empty : pair.Substring(index + 1);
                result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }

            return result;
        }
    }

    internal class HttpResponse
    {
        public int Status { get; set; } = 200;
        public string ContentType { get; set; } = "text/plain; charset=utf-8";
        public byte[] Body { get; set; } = Array.Empty<byte>();
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public static HttpResponse Text(string text, string contentType = "text/plain; charset=utf-8", int status = 200)
        {
            return new HttpResponse { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static HttpResponse Xml(XElement element, int status = 200)
        {
            return Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + element, "text/xml; charset=\"utf-8\"", status);
        }

        public static HttpResponse NotFound()
        {
            return Text("Not Found", status: 404);
        }

        public static HttpResponse Forbidden()
        {
            return Text("Forbidden", status: 403);
        }

        public static HttpResponse Redirect(string location)
        {
            var response = Text(string.Empty, status: 303);
            response.Headers["Location"] = location;
            return response;
        }
    }

    internal class HttpServer
    {
        private readonly TcpListener _listener;
        private readonly X509Certificate2 _certificate;
        private readonly Func<HttpRequest, HttpResponse> _handler;
        private readonly Action<string> _log;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public HttpServer(IPAddress address, int port, X509Certificate2 certificate, Func<HttpRequest, HttpResponse> handler, Action<string> log)
        {
            _listener = new TcpListener(address, port);
            _certificate = certificate;
            _handler = handler;
            _log = log;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Serve(client));
            }
        }

        /// <summary>
        /// One request per connection; every answer says "Connection: close".
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 10000;
                    Stream stream = client.GetStream();
                    if (_certificate != null)
                    {
                        var ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(_certificate, false, false);
                        stream = ssl;
                    }

                    var reader = new BufferedStream(stream);
                    var request = ReadRequest(reader);
                    if (request == null)
                    {
                        return;
                    }

                    HttpResponse response;
                    try
                    {
                        response = _handler(request);
                    }
                    catch (Exception e)
                    {
                        response = HttpResponse.Text(e.ToString(), status: 500);
                    }

                    var detail = request.Param("page") ?? (request.Headers.TryGetValue("SOAPACTION", out var action) ? action : null);
                    _log?.Invoke($"{Port} {request.Method} {request.Path} {detail} -> {response.Status}");
                    Write(stream, response);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is System.Security.Authentication.AuthenticationException)
                {
                }
            }
        }

        private static HttpRequest ReadRequest(Stream reader)
        {
            var head = new List<byte>();
            while (head.Count < 4 || head[^4] != '\r' || head[^3] != '\n' || head[^2] != '\r' || head[^1] != '\n')
            {
                var b = reader.ReadByte();
                if (b < 0 || head.Count > 65536)
                {
                    return null;
                }

                head.Add((byte)b);
            }

            var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
            var requestLine = lines[0].Split(' ');
            if (requestLine.Length < 3)
            {
                return null;
            }

            var target = requestLine[1];
            var queryIndex = target.IndexOf('?');
            var request = new HttpRequest
            {
                Method = requestLine[0].ToUpperInvariant(),
                Path = "/" + Uri.UnescapeDataString(queryIndex < 0 ? target : target.Substring(0, queryIndex)).TrimStart('/'),
                Query = HttpRequest.ParseUrlEncoded(queryIndex < 0 ? string.Empty : target.Substring(queryIndex + 1))
            };

            foreach (var line in lines[1..])
            {
                var index = line.IndexOf(':');
                if (index > 0)
                {
                    request.Headers[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }

            if (request.Headers.TryGetValue("Content-Length", out var lengthText) && int.TryParse(lengthText, out var length) && length > 0)
            {
                var body = new byte[length];
                reader.ReadExactly(body);
                request.Body = Encoding.UTF8.GetString(body);
            }

            if (request.Headers.TryGetValue("Content-Type", out var contentType) && contentType.Contains("x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                request.Form = HttpRequest.ParseUrlEncoded(request.Body);
            }

            return request;
        }

        private static void Write(Stream stream, HttpResponse response)
        {
            var head = new StringBuilder();
            head.Append($"HTTP/1.1 {response.Status} {ReasonPhrase(response.Status)}\r\n");
            head.Append($"Content-Type: {response.ContentType}\r\n");
            head.Append($"Content-Length: {response.Body.Length}\r\n");
            head.Append("Connection: close\r\n");
            foreach (var header in response.Headers)
            {
                head.Append($"{header.Key}: {header.Value}\r\n");
            }

            head.Append("\r\n");
            stream.Write(Encoding.ASCII.GetBytes(head.ToString()));
            // The body is written for every method, HEAD included, whereas an HTTP answer to HEAD
            // carries no body.
            stream.Write(response.Body);
            stream.Flush();
        }

        private static string ReasonPhrase(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 303: return "See Other";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                // Any status not listed, such as 302 or 500, gets the phrase "Internal Server
                // Error" here, unlike HTTP, where each status has its own phrase. HTTP clients act
                // on the number, not on the phrase.
                default: return "Internal Server Error";
            }
        }
    }
}
