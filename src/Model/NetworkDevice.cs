/*
 * Describes a device seen on the network. Only Name and Mac are written to JSON; the other
 * properties are runtime state marked JsonIgnore. Equality and the hash code depend on Mac alone,
 * so lists of devices match entries by MAC address whatever their other values.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

using RouterGuard.Model.Enums;

namespace RouterGuard.Model
{
    public class NetworkDevice
    {
        [JsonIgnore]
        public string? SSID { get; set; }

        [JsonIgnore]
        public string Title { get { if (!string.IsNullOrWhiteSpace(Name)) { return Name; } return Mac; } }

        public string? Name { get; set; }

        public string? Mac { get; set; }

        [JsonIgnore]
        public DateTime? LastSeen { get; set; }

        [JsonIgnore]
        public bool IsConnected { get; set; }

        [JsonIgnore]
        public string? Ip { get; set; }

        [JsonIgnore]
        public DeviceConnectionType ConnectionType { get; set; }

        public override bool Equals(object? obj)
        {
            return obj is NetworkDevice device &&
                   Mac == device.Mac;
        }

        public override int GetHashCode()
        {
            return 1541876744 + EqualityComparer<string>.Default.GetHashCode(Mac!);
        }
    }
}
