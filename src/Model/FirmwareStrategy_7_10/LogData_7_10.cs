/*
 * Maps the "data" object of the log JSON. Each log entry stays a raw list of strings for
 * LogEntryModel_7_10 to parse, and the wlan flag is returned alongside the entries.
 */
using RouterGuard.Model.HTTP;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.FirmwareStrategy_7_10
{
	public class LogData_7_10
	{
		[JsonPropertyName("show")]
		public Show Show { get; set; }

		[JsonPropertyName("log")]
		public IList<IList<string>> LogEntries { get; set; }

		[JsonPropertyName("filter")]
		public string Filter { get; set; }

		[JsonPropertyName("timestamp")]
		public int TimeStamp { get; set; }

		public bool WlanGuestPushMail { get; set; }

		[JsonPropertyName("wlan")]
		public bool Wlan { get; set; }
	}
}
