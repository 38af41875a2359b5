/*
 * Adds a required "data" object, bound to InfoData, on top of the base fields.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class InfoResponse : DataLuaResponse
{
    [JsonRequired]
    [JsonPropertyName("data")]
    public InfoData Data { get; set; }
}
