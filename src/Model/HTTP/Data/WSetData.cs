/*
 * Reads the wireless settings in WSetResponse's data, down to known devices and their per-band MAC
 * addresses. The bands value may be an object or an array, so it is taken as a raw element and
 * converted into Bands by hand.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Data;

public class WSetData
{
    [JsonPropertyName("wlanSettings")]
    public WlanSettings WlanSettings { get; set; }
}

public class WlanSettings
{
    [JsonPropertyName("knownWlanDevices")]
    public List<KnownWifiDevice> KnownWlanDevices { get; set; }

    [JsonPropertyName("psk")]
    public string Keyword { get; set; }

    [JsonPropertyName("ssid")]
    public string Ssid { get; set; }
}

public class KnownWifiDevice
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonPropertyName("ip")]
    public string IP { get; set; }

    [JsonPropertyName("bands")]
    public object BandsPlaceHolder
    {
        set
        {
            // An object becomes a Bands instance, deserialized with default, case-sensitive
            // options. An array sets Bands to null. Any other kind, and a JSON null that never
            // arrives as a JsonElement, leaves Bands unchanged.
            if (value is JsonElement jsonElement)
            {
                switch (jsonElement.ValueKind)
                {
                    case JsonValueKind.Object: Bands = JsonSerializer.Deserialize<Bands>(jsonElement.GetRawText()); break;
                    case JsonValueKind.Array: Bands = null; break;
                }
            }
        }
    }


    [JsonIgnore]
    public Bands Bands { get; private set; }
}

public class Bands
{
    [JsonPropertyName("ghz24")]
    public Band Ghz24 { get; set; }
    /// <summary>
    /// A setter-only alias: both "24ghz" and "ghz24" land in Ghz24, so if both appear the later one
    /// wins. The alias has no getter and is never written out. Ghz5_2 below works the same way.
    /// </summary>
    [JsonPropertyName("24ghz")]
    public Band Ghz24_2 { set { Ghz24 = value; } }

    [JsonPropertyName("ghz5")]
    public Band Ghz5 { get; set; }
    [JsonPropertyName("5ghz")]
    public Band Ghz5_2 { set { Ghz5 = value; } }
}

public class Band
{
    [JsonPropertyName("mac")]
    public string Mac { get; set; }
}
