/*
 * Matches the data object of the JSON log response. LogEntries receives the log array, and the
 * other members copy flags, the filter text and an integer timestamp as sent.
 */
using RouterGuard.Model.HTTP;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.FirmwareStrategy_7_50
{
    public class LogData_7_50
    {
        [JsonPropertyName("show")]
        public Show Show { get; set; }

        /// <summary>
        /// Each element is deserialized as LogEntryModel_7_50, whose OnDeserialized then derives
        /// its typed fields.
        /// </summary>
        [JsonPropertyName("log")]
        public IList<LogEntryModel_7_50> LogEntries { get; set; }

        [JsonPropertyName("filter")]
        public string Filter { get; set; }

        [JsonPropertyName("timestamp")]
        public int TimeStamp { get; set; }

        [JsonPropertyName("wlanGuestPushmail")]
        public bool WlanGuestPushMail { get; set; }

        [JsonPropertyName("wlan")]
        public bool Wlan { get; set; }
    }
}
