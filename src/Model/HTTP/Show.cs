/*
 * Maps a JSON object whose numbered keys "1" to "5" and named keys become properties of Show, with
 * a nested Wlan block for WPA2 and WPA3 support. Bool keys accept only the literals true or false,
 * and absent keys stay false or null.
 */
using System.Text.Json.Serialization;
using RouterGuard.Model.HTTP.Responses;

namespace RouterGuard.Model.HTTP
{
    public class Show
    {
        [JsonPropertyName("1")]
        public bool One { get; set; }

        [JsonPropertyName("2")]
        public bool Two { get; set; }

        [JsonPropertyName("3")]
        public bool Three { get; set; }

        /// <summary>
        /// The only numbered key that is not a bool. Its value goes through
        /// SingleObjectOrArrayJsonConverter, whose handling decides which shapes are accepted.
        /// </summary>
        [JsonPropertyName("4")]
        [JsonConverter(typeof(SingleObjectOrArrayJsonConverter<Four>))]
        public Four Four { get; set; }

        [JsonPropertyName("5")]
        public bool Five { get; set; }

        [JsonPropertyName("usb")]
        public bool Usb { get; set; }

        [JsonPropertyName("net")]
        public bool Net { get; set; }

        [JsonPropertyName("all")]
        public bool All { get; set; }

        [JsonPropertyName("fon")]
        public bool Fon { get; set; }

        [JsonPropertyName("sys")]
        public bool Sys { get; set; }

        [JsonPropertyName("wlan")]
        public Wlan Wlan { get; set; }
    }

    public class Wlan
    {
        [JsonPropertyName("has_wpa2_support")]
        public bool HasWPA2Support { get; set; }

        [JsonPropertyName("has_wpa3_support")]
        public bool HasWPA3Support { get; set; }
    }
}
