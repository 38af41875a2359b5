/*
 * Carries one telemetry event. Category and action are required, while label defaults to null,
 * value to 0 and nonInteractive to false. All are read-only after construction.
 */
using System;

namespace RouterGuard.Model.Messages
{
    public class LogTelemetry
    {
        public string Category { get; }
        public string Action { get; }
        public string Label { get; }
        public double Value { get; }
        public bool NonInteractive { get; }

        public LogTelemetry(string category, string action, string label = null, double value = 0, bool nonInteractive = false)
        {
            Category = category;
            Action = action;
            Label = label;
            Value = value;
            NonInteractive = nonInteractive;
        }
    }
}
