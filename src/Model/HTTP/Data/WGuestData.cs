/*
 * Wraps the guest access block of WGuestResponse. isEnabled is bound as a string, so a JSON true
 * or false there fails deserialization.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Data;

public class WGuestData
{
    [JsonPropertyName("guestAccess")]
    public GuestWlanData WlanData { get; set; }
}

public class GuestWlanData
{
    [JsonPropertyName("ssid")]
    public string Ssid { get; set; }

    [JsonPropertyName("isEnabled")]
    public string IsEnabled { get; set; }

    [JsonPropertyName("psk")]
    public string Keyword { get; set; }
}
