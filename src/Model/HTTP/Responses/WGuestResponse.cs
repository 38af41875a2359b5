/*
 * The base reply fields plus a required "data" member holding WGuestData.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class WGuestResponse : DataLuaResponse
{
    [JsonRequired]
    [JsonPropertyName("data")]
    public WGuestData Data { get; set; }
}
