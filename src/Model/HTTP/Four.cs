/*
 * Deserialization shape for two flags reporting whether the device supports WPA2 and WPA3.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP
{
    public class Four
    {
        [JsonPropertyName("has_wpa2_support")]
        public bool HasWPA2Support { get; set; }
        [JsonPropertyName("has_wpa3_support")]
        public bool HasWPA3Support { get; set; }
    }
}
