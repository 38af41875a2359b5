/*
 * One usage interval for an IP address. A null EndDate means the interval is still open, and
 * ToString prints "Null" for it.
 */
using System;

namespace RouterGuard.Model
{
    public class HistoryTimeSpan
    {
        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public override string ToString()
        {
            return string.Format("{0} Start:'{1}' End: '{2}'", "HistoryTimeSpan", StartDate, EndDate.HasValue ? EndDate.Value.ToString() : "Null");
        }
    }
}
