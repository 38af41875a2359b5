/*
 * The base reply fields plus a required "data" member bound as WSetData.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class WSetResponse : DataLuaResponse
{
    [JsonRequired]
    [JsonPropertyName("data")]
    public WSetData Data { get; set; }
}
