/*
 * Pairs each data call type with the page value string sent in its request. It exposes one shared
 * static instance per call, so callers reuse these objects instead of constructing their own.
 */
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

namespace RouterGuard.Model.HTTP
{
    /// <summary>
    /// Class for all URIs from Http requests.
    /// </summary>
    public class HttpDataCall:BaseDataCall
    {
        /// <summary>
        /// Identifier placed in the HTTP request for this call, fixed at construction.
        /// </summary>
        public string PageValue { get; }

        public HttpDataCall(DataCallType type, string pageValue):base(type) {
            PageValue = pageValue;
        }

        public static HttpDataCall InfoCall { get; } = new HttpDataCall(DataCallType.Info, "info");

        public static HttpDataCall SecurityCheckCall { get; } =new HttpDataCall(DataCallType.SecurityCheck, "secCheck");
        
        public static HttpDataCall LogCall { get; } = new HttpDataCall(DataCallType.Log, "log");

        public static HttpDataCall MyFritzCall { get; } = new HttpDataCall(DataCallType.MyFritz, "mfSet");

        public static HttpDataCall NetDevCall { get; } = new HttpDataCall(DataCallType.NetDev, "netDev");

        public static HttpDataCall WSetCall { get; } = new HttpDataCall(DataCallType.WSet, "wSet");

        public static HttpDataCall WGuestCall { get; } = new HttpDataCall(DataCallType.WGuest, "wGuest");
    }
}
