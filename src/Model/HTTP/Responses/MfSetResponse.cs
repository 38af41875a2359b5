/*
 * The base reply fields plus a required "data" member bound as MfSetData.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class MfSetResponse : DataLuaResponse
{
    [JsonRequired]
    [JsonPropertyName("data")]
    public MfSetData Data { get; set; }
}
