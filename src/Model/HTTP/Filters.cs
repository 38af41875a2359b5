/*
 * Deserialization shapes for a connection-services block. VCS carries visibility, an index,
 * interface names, loosely typed connection, port and service arrays, and a nested Filters object
 * of five firewall-related flags. The attributes bind each property to its JSON key, so renaming a
 * C# property does not change the wire format.
 */
using RouterGuard.Helper;
using System;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP
{
    public class Filters
    {
        [JsonPropertyName("stealthMode")]
        public bool StealthMode { get; set; }
        [JsonPropertyName("netBios")]
        public bool NetBios { get; set; }
        [JsonPropertyName("smtp")]
        public bool Smtp { get; set; }
        [JsonPropertyName("wpad")]
        public bool Wpad { get; set; }
        [JsonPropertyName("teredo")]
        public bool Teredo { get; set; }
    }

    public class VCS
    {
        [JsonPropertyName("visible")]
        public bool Visible { get; set; }
        /// <summary>
        /// Under System.Text.Json, object elements deserialize as JsonElement values, so callers
        /// must inspect them rather than cast them to a model type.
        /// </summary>
        [JsonPropertyName("connections")]
        public Object[] Connections { get; set; }
        [JsonPropertyName("idx")]
        public string Idx { get; set; }
        [JsonPropertyName("dsliface")]
        public string[] DslInterface { get; set; }
        [JsonPropertyName("ports")]
        public Object[] Ports { get; set; }
        [JsonPropertyName("services")]
        public Object[] Services { get; set; }
        [JsonPropertyName("filters")]
        public Filters Filters { get; set; }
    }
}
