/*
 * Wraps the 7.50 log reply. JsonRequired makes deserialization fail when data is missing, so a
 * parsed reply always has Data.
 */
using RouterGuard.Model.HTTP;
using RouterGuard.Model.HTTP.Responses;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.FirmwareStrategy_7_50
{
    public class LogResponse_7_50 : DataLuaResponse
    {
        [JsonRequired]
        [JsonPropertyName("data")]
        public LogData_7_50 Data { get; set; }
    }
}
