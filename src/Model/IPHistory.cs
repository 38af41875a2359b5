/*
 * Records the intervals during which one IP address was in use, as a JSON-serializable list of
 * HistoryTimeSpan. The constructor opens the first interval, StartUsage appends another, EndUsage
 * closes the first open one, and Clean drops closed intervals that ended before a cutoff. All
 * stored times are cut to whole seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Serialization;

namespace RouterGuard.Model
{
    public class IPHistory
    {
        /// <summary>
        /// JsonInclude lets System.Text.Json set these properties through their private setters
        /// when restoring from storage.
        /// </summary>
        [JsonInclude]
        public string? IPAddress { get; private set; }

        [JsonInclude]
        public List<HistoryTimeSpan> TimeSpans { get; private set; }

        [JsonIgnore]
        public bool IsRunning { get { return TimeSpans.Any(x => !x.EndDate.HasValue); } }

        public IPHistory()
        {

        }

        public IPHistory(IPAddress iPAddress, DateTime dateTime)
        {
            IPAddress = iPAddress.ToString();
            TimeSpans = new List<HistoryTimeSpan>() { new HistoryTimeSpan() { StartDate = GetCurrentDateTruncated(dateTime) } };
        }

        public void StartUsage(DateTime dateTime)
        {
            TimeSpans.Add(new HistoryTimeSpan() { StartDate = GetCurrentDateTruncated(dateTime) });
        }

        public void EndUsage(DateTime dateTime)
        {
            // Closes the earliest open interval in list order; when no interval is open, the call
            // does nothing.
            var timespan = GetCurrentTimeSpan();
            if (timespan != null)
            {
                timespan.EndDate = GetCurrentDateTruncated(dateTime);
            }
        }

        public void Clean(DateTime dateTime)
        {
            // Iterates over a copy so that removing from TimeSpans does not break the enumeration.
            // Open intervals compare as false against the cutoff, so they are kept.
            foreach (var x in new List<HistoryTimeSpan>(TimeSpans).Where(x => x.EndDate < dateTime))
            {
                TimeSpans.Remove(x);
            }
        }

        private static DateTime GetCurrentDateTruncated(DateTime dateTime)
        {
            // Drops everything below a second, so 10:15:30.789 becomes 10:15:30; the result has
            // Kind Unspecified whatever the input's Kind was.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        private HistoryTimeSpan? GetCurrentTimeSpan()
        {
            return TimeSpans.FirstOrDefault(x => !x.EndDate.HasValue);
        }

        public override string? ToString()
        {
            return $"IPHistory for IP '{IPAddress}'";
        }
    }
}
