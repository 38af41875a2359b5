/*
 * The current device-list reply: base fields plus a required "data" object read as NetDevData.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class NetDevResponse : DataLuaResponse
{
    [JsonRequired]
    [JsonPropertyName("data")]
    public NetDevData Data { get; set; }
}
