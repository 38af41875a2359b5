/*
 * Holds the state of one Wi-Fi network: the data call that reads it, its connection type, whether
 * it is on, its SSID and its passphrase. Refresh copies Enabled and the SSID from a WLANInfo, does
 * nothing for null, and never sets Passphrase.
 */
using System;

using RouterGuard.Model.Enums;

using PS.FritzBox.API.LANDevice;

namespace RouterGuard.Model
{
    public class WifiModel
    {
        public DataCallType DataCallType { get; }

        public DeviceConnectionType DeviceConnectionType { get; }

        public bool IsActive { get; set; }

        public string? Ssid { get; set; }

        public string? Passphrase { get; set; }

        public WifiModel(DataCallType dataCallType, DeviceConnectionType deviceConnectionType)
        {
            DataCallType = dataCallType;
            DeviceConnectionType = deviceConnectionType;
        }

        public void Refresh(WLANInfo wlanInfo)
        {
            if (wlanInfo != null)
            {
                IsActive = wlanInfo.Enabled;
                Ssid = wlanInfo.Config.SSID;
            }
        }

        public override string? ToString()
        {
            return string.Format("WifiModel Type: {0}, SSID: {1}, IsActive: {2}", DeviceConnectionType, Ssid, IsActive);
        }
    }
}
