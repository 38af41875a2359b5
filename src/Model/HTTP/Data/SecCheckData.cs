/*
 * Binds the "data" object of SecCheckResponse. vcs, homenet and pwd go to typed classes, most
 * other sections stay raw JSON as object, and one key maps to a bool.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Data;

public class SecCheckData
{
    /// <summary>
    /// Null, not an empty array, when the key is absent.
    /// </summary>
    [JsonPropertyName("vcs")]
    public VCS[] VCS { get; set; }

    [JsonPropertyName("homenet")]
    public Homenet Homenet { get; set; }

    [JsonPropertyName("tr069")]
    public object TR069 { get; set; }

    [JsonPropertyName("fon")]
    public object Fon { get; set; }

    [JsonPropertyName("fbUser")]
    public object FbUser { get; set; }

    [JsonPropertyName("nas")]
    public object Nas { get; set; }

    [JsonPropertyName("pwd")]
    public Pwd Pwd { get; set; }

    [JsonPropertyName("sushService")]
    public bool PushService { get; set; }

    [JsonPropertyName("wlan")]
    public object Wlan { get; set; }
}
