/*
 * A flag set carried in the required "hide" member of each DataLuaResponse. Each JSON key maps to
 * one bool, and an absent key leaves it false. The serializer reads bools only from the literals
 * true and false, so a flag sent as 1 or "1" throws and fails the whole response.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP;

public class Hide
{
    [JsonPropertyName("shareUsb")] public bool ShareUsb { get; set; }

    [JsonPropertyName("faxSet")] public bool FaxSettings { get; set; }

    [JsonPropertyName("dslSpec")] public bool DslSpecification { get; set; }

    [JsonPropertyName("trafapp")] public bool TrafficApp { get; set; }

    [JsonPropertyName("portoverview")] public bool PortOverview { get; set; }

    [JsonPropertyName("kidLis")] public bool KidLis { get; set; }

    /// <summary>
    /// A separate key from trafapp, and the two are read independently.
    /// </summary>
    [JsonPropertyName("trafapp_edit")] public bool TrafficAppEdit { get; set; }

    [JsonPropertyName("liveTv")] public bool LiveTv { get; set; }

    [JsonPropertyName("shareVpn")] public bool ShareVpn { get; set; }

    [JsonPropertyName("provServ")] public bool ProvServ { get; set; }

    [JsonPropertyName("ssoSet")] public bool SsoSet { get; set; }

    [JsonPropertyName("kidPro")] public bool KidPro { get; set; }

    [JsonPropertyName("dslSet")] public bool DslSettings { get; set; }

    [JsonPropertyName("mobile")] public bool Mobile { get; set; }

    [JsonPropertyName("dslFeed")] public bool DslFeed { get; set; }

    [JsonPropertyName("dyndns")] public bool DynDns { get; set; }

    [JsonPropertyName("dslOv")] public bool DslOverview { get; set; }

    [JsonPropertyName("dslGraph")] public bool DslGraph { get; set; }

    [JsonPropertyName("trafprio")] public bool TrafficPrio { get; set; }

    /// <summary>
    /// Binding goes by the JsonPropertyName key netCnt, not by the property name. Renaming the
    /// property does not change which key is read.
    /// </summary>
    [JsonPropertyName("netCnt")] public bool NetCenter { get; set; }

    [JsonPropertyName("rss")] public bool Rss { get; set; }

    [JsonPropertyName("dectMail")] public bool DectMail { get; set; }

    [JsonPropertyName("dectRdio")] public bool DectRadio { get; set; }

    [JsonPropertyName("liveImg")] public bool LiveImage { get; set; }

    [JsonPropertyName("rrd")] public bool Rrd { get; set; }
}
