/*
 * Holds the single wlan flag from the data object of the log call.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.FirmwareStrategy_8_00
{
    public class ExtendedWifiLoggingData_8_00 
    {
        [JsonPropertyName("wlan")]
        public bool Wlan { get; set; }
    }
}
