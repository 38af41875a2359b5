/*
 * The base of most responses here. pid, sid and hide are marked JsonRequired, so a reply missing
 * any of them throws a JsonException instead of yielding nulls.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class DataLuaResponse
{
    [JsonRequired]
    [JsonPropertyName("pid")]
    public string PID { get; set; }

    [JsonRequired]
    [JsonPropertyName("sid")]
    public string SID { get; set; }

    [JsonRequired]
    [JsonPropertyName("hide")]
    public Hide Hide { get; set; }

    /// <summary>
    /// Accepts both 300 and "300". When the key is absent it stays 0.
    /// </summary>
    [JsonPropertyName("timeTillLogout")]
    [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
    public int TimeTillLogout { get; set; }

    [JsonPropertyName("time")]
    public string[] Time { get; set; }
}
