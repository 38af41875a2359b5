/*
 * Shared application constants: polling and timeout limits, the minimum firmware version, default
 * ports, and file, task, logger and prefix names.
 */
namespace RouterGuard.Model
{
    public static class Constants
    {
        /// <summary>
        /// Lower bound for polling, in seconds like the default; 0.5 allows at most two polls per
        /// second.
        /// </summary>
        public const double MinimumPollingInterval = 0.5; // in seconds
        public const double DefaultPollingInterval = 5;  // in seconds
        public const double MinimumFirmwareVersion = 7.29;
        public const int FtpsDefaultPort = 21;
        public const int HttpsDefaultPort = 443;
        public const int TR64DefaultPort = 49000;
        /// <summary>
        /// Given in milliseconds, unlike the polling values, which are in seconds.
        /// </summary>
        public const int DefaultTimeout = 10000;  // 10 seconds in milliseconds
        public const string StorageFileName = "storage.json";
        public const string AutostartTaskName = "RouterGuard";
        public const string LogTypesLogFileName = "LogTypes.log";
        public const string LogTypesLoggerName = "LogTypesLogger";
        public const string GuestWifiTypeName = "guest";
        public const int DefaultTryToConnectDurationMin = 1;
        public const int MinimumTryToConnectDuration = 1;
        public const string ScamNumberPrefix = "ROG_";
        public const string ScamNumberEndpoint = "https://go.routerguard.example/rog-sn";
    }
}
