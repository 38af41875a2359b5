/*
 * Read-only view of one log record: text, timestamp, IP and MAC address, link and LogType.
 */
using RouterGuard.Model.Enums;
using System;

namespace RouterGuard.Interfaces
{
    public interface ILogEntry
    {
        string Content { get; }
        DateTime DateTime { get; }
        string IPAddress { get; }
        string Link { get; }
        LogType LogType { get; }
        string MacAddress { get; }
    }
}
