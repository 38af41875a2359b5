/*
 * Holds one JSON log entry and derives typed values from its raw strings once System.Text.Json
 * finishes reading it. The JsonIgnore properties are never read from JSON. OnDeserialized fills
 * them from Date, Time, ID and Content.
 */
using RouterGuard.Model.Enums;
using System;
using System.Globalization;
using System.Text.Json.Serialization;
using RouterGuard.Helper;
using RouterGuard.Interfaces;

namespace RouterGuard.Model.FirmwareStrategy_7_50
{
    public class LogEntryModel_7_50 : ILogEntry, IJsonOnDeserialized
    {
        [JsonIgnore]
        public string IPAddress { get; set; }

        [JsonIgnore]
        public string MacAddress { get; set; }

        [JsonIgnore]
        public LogType LogType { get; set; }

        [JsonIgnore]
        public DateTime DateTime { get; set; }

        [JsonPropertyName("time")]
        public string Time { get; set; }

        [JsonPropertyName("date")]
        public string Date { get; set; }

        [JsonPropertyName("helplink")]
        public string Link { get; set; }

        [JsonPropertyName("nohelp")]
        public int NoHelp { get; set; }

        [JsonPropertyName("msg")]
        public string Content { get; set; }

        [JsonPropertyName("id")]
        public int ID { get; set; }

        [JsonPropertyName("group")]
        public string Group { get; set; }

        public void OnDeserialized()
        {
            // Steps run in order inside one try, so one failure stops the rest. A bad Date leaves
            // DateTime, LogType and both addresses at their defaults. A bad Time leaves DateTime
            // at midnight of that day. Errors are swallowed, so the entry is still kept.
            try
            {
                DateTime = DateTime.ParseExact(Date, "dd.MM.yy", CultureInfo.InvariantCulture);
                // The time of day is added to the parsed date, so a Time of 18:05:09 adds 18
                // hours, 5 minutes and 9 seconds.
                DateTime = DateTime.Add(TimeSpan.Parse(Time));
                LogType = LogTypeHelper.GetLogTypeFromEventID(ID);
                IPAddress = LogHelper.GetIPAddress(Content);
                MacAddress = LogHelper.GetMacAddress(Content);
            }
            catch
            {
            }
        }
    }
}
