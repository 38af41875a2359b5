/*
 * Stands alone rather than deriving from DataLuaResponse, so only "data" is required here.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class SecCheckResponse
{
    [JsonRequired]
    [JsonPropertyName("data")]
    public SecCheckData Data { get; set; }
}
