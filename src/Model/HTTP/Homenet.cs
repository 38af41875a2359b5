/*
 * Deserialization shape for a list of home-network services, each with protocols, name, index and
 * port. The port arrives as a string while the index is an integer.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP
{
    public class HomenetService
    {
        [JsonPropertyName("protocols")]
        public string[] Protocols { get; set; }
        [JsonPropertyName("service_name")]
        public string ServiceName { get; set; }
        [JsonPropertyName("idx")]
        public int Idx { get; set; }
        [JsonPropertyName("port")]
        public string Port { get; set; }
    }

    public class Homenet
    {
        [JsonPropertyName("services")]
        public HomenetService[] Services { get; set; }
    }
}
