/*
 * Top-level reply for the wlan flag. JsonRequired makes parsing fail when data is absent.
 */
using System.Text.Json.Serialization;
using RouterGuard.Model.HTTP.Responses;

namespace RouterGuard.Model.FirmwareStrategy_8_00
{
    public class ExtendedWifiLoggingResponse_8_00 : DataLuaResponse
    {
        [JsonRequired]
        [JsonPropertyName("data")]
        public ExtendedWifiLoggingData_8_00 Data { get; set; }
    }
}
