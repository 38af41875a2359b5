// Stand-in for the DrabeRex telemetry library: events are kept in memory only, nothing is sent.
using System;
using System.Collections.Generic;

namespace DrabeRex
{
    public static class DrabeRexFacade
    {
        private const int MaxEvents = 1000;
        private static readonly Queue<string> Events = new Queue<string>();

        public static void AddLocalEventTelemetry(string category, string action, string label, double value, object data, bool nonInteractive)
        {
            lock (Events)
            {
                Events.Enqueue($"{DateTime.UtcNow:O};{category};{action};{label};{value};{nonInteractive}");
                if (Events.Count > MaxEvents)
                {
                    Events.Dequeue();
                }
            }
        }
    }
}
