/*
 * The same envelope as NetDevResponse, but "data" binds to NetDevDataOLD, which has string
 * addresses.
 */
using RouterGuard.Model.HTTP.Data;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Responses;

public class NetDevResponseOLD : DataLuaResponse
{
    [JsonRequired]
    [JsonPropertyName("data")]
    public NetDevDataOLD Data { get; set; }
}
