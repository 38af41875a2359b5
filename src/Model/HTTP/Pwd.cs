/*
 * Deserialization shape for the login authentication mode and whether two-factor authentication is
 * enabled.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP
{
    public class Pwd
    {
        [JsonPropertyName("authMode")]
        public string AuthMode { get; set; }
        [JsonPropertyName("twoFactor")]
        public bool TwoFactor { get; set; }
    }
}
