/*
 * Talks to a FritzBox web interface over plain HTTP. GetSessionId performs a challenge-response
 * login against login_sid.lua, and GetCall or ExecuteCall then post form data carrying that
 * session id to a Lua page and return the raw response body. The login first reads a challenge,
 * filling in the user name from the reply if needed, then posts a hash-based response and reads
 * the session id from the returned XML. Every request blocks on task results, and failures come
 * back as null, empty strings or status values rather than exceptions.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Model;
using RouterGuard.Model.HTTP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace RouterGuard.Helper
{
    public static class HttpFritzBoxConnector
    {
        public static string GetCall(IAbLog log, string sessionId, IPAddress ip, HttpDataCall httpDataCall)
        {
            var requestContent = GetRequestContent(sessionId, httpDataCall.PageValue);
            return ExecuteCall(log, requestContent, ip);
        }

        /// <summary>
        /// Creates and disposes an HttpClient for each call and waits synchronously through
        /// .Result. The body is read whatever the HTTP status code is. Any exception, including a
        /// failed connection, is logged when a log is given and turns into a null return.
        /// </summary>
        public static string ExecuteCall(IAbLog log, FormUrlEncodedContent requestContent, IPAddress ip, string luaPath = "data.lua")
        {
            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (StreamReader sr = new StreamReader(httpClient.PostAsync($@"http://{ip}/{luaPath}", requestContent).Result.Content.ReadAsStreamAsync().Result))
                    {
                        return sr.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    log?.Error("Error while getting information", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// The user name is passed by ref because a blank one is replaced with the name found in
        /// the challenge reply, and that name is then used for the login. A blank challenge or SID
        /// yields NetworkError with the captured exception text. A SID made only of '0' characters
        /// yields Failed. Anything else is Success with the SID.
        /// </summary>
        public static SessionIdResult GetSessionId(ref string user, string password, string ip)
        {
            // Request Challenge-Value
            var requestChallengeResult = RequestChallenge(ref user, password, ip, out var challengeError);
            if (string.IsNullOrWhiteSpace(requestChallengeResult))
            {
                return new SessionIdResult(SessionIdResult.SessionIdStatus.NetworkError, challengeError, "");
            }

            var requestSessionIdResponse = RequestSessionId(user, password, ip, requestChallengeResult, out var sessionError);
            if (string.IsNullOrWhiteSpace(requestSessionIdResponse))
            {
                return new SessionIdResult(SessionIdResult.SessionIdStatus.NetworkError, sessionError, "");
            }
            if (requestSessionIdResponse.All(x => x == '0'))
            {
                return new SessionIdResult(SessionIdResult.SessionIdStatus.Failed, sessionError, requestSessionIdResponse);
            }

            return new SessionIdResult(SessionIdResult.SessionIdStatus.Success, "", requestSessionIdResponse);
        }

        /// <summary>
        /// Posts response as the challenge, a hyphen and the MD5 hex of "challenge-password",
        /// together with the user name. A reply without a SessionInfo/SID node throws inside the
        /// try, so it is reported like a network failure with an empty result.
        /// </summary>
        private static string RequestSessionId(string user, string password, string ip, string challenge, out string sessionError)
        {
            using var httpClient = new HttpClient();
            var responseContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("response", $"{challenge}-{CreateMD5($"{challenge}-{password}")}"),
                new KeyValuePair<string, string>("username", user)
            });

            try
            {
                using (StreamReader sr = new StreamReader(httpClient.PostAsync($"http://{ip}/login_sid.lua", responseContent).Result.Content.ReadAsStreamAsync().Result))
                {
                    var result = sr.ReadToEndAsync().Result;
                    var xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(result);
                    var xmlElement = xmlDoc.SelectSingleNode("SessionInfo/SID");
                    sessionError = string.Empty;
                    return xmlElement.InnerText;
                }
            }
            catch (Exception e)
            {
                sessionError = e.ToString();
                return string.Empty;
            }
        }

        private static string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Encoding.Unicode hashes the UTF-16 little-endian bytes of the input, and the x2
                // format turns the 16-byte digest into 32 lowercase hex characters; changing
                // either changes the login response.
                byte[] inputBytes = Encoding.Unicode.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Also sends the credentials with the GET. A missing Challenge node returns null with an
        /// empty error, which GetSessionId still treats as NetworkError. The first
        /// SessionInfo/Users/User node supplies the user name only when the one passed in is blank.
        /// </summary>
        private static string RequestChallenge(ref string user, string password, string ip, out string challengeError)
        {
            using (var customClient = new CustomWebClient())
            {
                customClient.Credentials = new NetworkCredential(user, password);
                try
                {
                    var downloadString = customClient.DownloadString($"http://{ip}/login_sid.lua");
                    var xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(downloadString);

                    if (string.IsNullOrWhiteSpace(user))
                    {
                        try
                        {
                            var xmlElement2 = xmlDoc.SelectSingleNode("SessionInfo/Users/User");
                            user = xmlElement2?.InnerText;
                        }
                        catch { }
                    }

                    var xmlElement = xmlDoc.SelectSingleNode("SessionInfo/Challenge");
                    challengeError = string.Empty;
                    return xmlElement?.InnerText;
                }
                catch (Exception e)
                {
                    challengeError = e.ToString();
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Every data page request carries the same fixed fields; only sid and page vary between
        /// calls.
        /// </summary>
        private static FormUrlEncodedContent GetRequestContent(string sessionId, string pageValue)
        {
            return new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("sid", sessionId),
                new KeyValuePair<string, string>("lang", "de"),
                new KeyValuePair<string, string>("page", pageValue),
                new KeyValuePair<string, string>("xhrId", ""),
                new KeyValuePair<string, string>("filter", "0"),
                new KeyValuePair<string, string>("no_sidrenew", ""),
            });
        }

        /// <summary>
        /// https://stackoverflow.com/questions/1789627/how-to-change-the-timeout-on-a-net-webclient-object
        /// </summary>
        private class CustomWebClient : WebClient
        {
            // 5 minutes by default
            public int Timeout { get; set; } = 300000;

            /// <summary>
            /// Applies Timeout, in milliseconds, both to the whole request and to stream reads. The
            /// cast relies on an HTTP URI, which is what RequestChallenge always builds.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest lWebRequest = base.GetWebRequest(uri);
                lWebRequest.Timeout = Timeout;
                ((HttpWebRequest)lWebRequest).ReadWriteTimeout = Timeout;
                return lWebRequest;
            }
        }
    }
}
