/*
 * Builds one log entry from a raw six-string row. Date and time are combined, the event id is
 * mapped to LogType, and the IP and MAC are extracted from the message text.
 */
using RouterGuard.Helper;
using RouterGuard.Model.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using RouterGuard.Interfaces;

namespace RouterGuard.Model.FirmwareStrategy_7_10
{
	public class LogEntryModel_7_10 : ILogEntry
	{
		public string IPAddress { get; }
		public string MacAddress { get; }
		public DateTime DateTime { get; }
		public string Link { get; }
		public string Content { get; }
		public LogType LogType { get; }
		public string Group { get; }

		public LogEntryModel_7_10(IList<string> array)
		{
			if (array == null || array.Count != 6)
			{
				throw new InvalidCastException();
			}

			// For a row starting with "05.03.24" and "14:07:30", this gives midnight of that day,
			// and the next line adds the time to reach 14:07:30.
			DateTime = DateTime.ParseExact(array[0], "dd.MM.yy", CultureInfo.InvariantCulture);
			DateTime = DateTime.Add(TimeSpan.Parse(array[1]));
			Content = array[2];
			LogType = LogTypeHelper.GetLogTypeFromRawEventID(array[3]);
			Group = array[4];
			Link = array[5];
			IPAddress = LogHelper.GetIPAddress(Content);
			MacAddress = LogHelper.GetMacAddress(Content);
		}
	}
}
