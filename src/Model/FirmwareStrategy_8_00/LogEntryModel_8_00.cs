/*
 * Maps one Event element of the XML device log. ID stays text and is parsed to int only when
 * LogType is derived.
 */
using RouterGuard.Model.Enums;
using System;
using System.Globalization;
using System.Xml.Serialization;
using RouterGuard.Helper;
using RouterGuard.Interfaces;

namespace RouterGuard.Model.FirmwareStrategy_8_00
{
    public class LogEntryModel_8_00 : ILogEntry
    {
        /// <summary>
        /// These five properties carry no XmlElement mapping; OnDeserialized sets the first four,
        /// and nothing here sets Link.
        /// </summary>
        public string IPAddress { get; set; }
        public string MacAddress { get; set; }
        public LogType LogType { get; set; }
        public DateTime DateTime { get; set; }
        public string Link { get; set; }

        [XmlElement("id")]
        public string ID { get; set; }

        [XmlElement("group")]
        public string Group { get; set; }

        [XmlElement("date")]
        public string Date { get; set; }

        [XmlElement("time")]
        public string Time { get; set; }

        [XmlElement("msg")]
        public string Content { get; set; }

        public void OnDeserialized()
        {
            // The order matches the JSON variant, but uses int.Parse(ID). A non-numeric ID throws
            // after DateTime is set, leaving LogType and both addresses at their defaults. A bad
            // Date stops everything. Errors are swallowed.
            try
            {
                DateTime = DateTime.ParseExact(Date, "dd.MM.yy", CultureInfo.InvariantCulture);
                DateTime = DateTime.Add(TimeSpan.Parse(Time));
                LogType = LogTypeHelper.GetLogTypeFromEventID(int.Parse(ID));
                IPAddress = LogHelper.GetIPAddress(Content);
                MacAddress = LogHelper.GetMacAddress(Content);
            }
            catch
            {
            }
        }
    }
}
