/*
 * Shapes the device list in NetDevResponse's data. NetDevData carries flags plus the active and
 * passive arrays of KnownNetDevice, each device with nested IpData for IPv4 and IPv6.
 * NetDevDataOLD and KnownNetDeviceOLD cover the layout where an address is a plain string. They
 * redeclare the same JSON names with other types, which hides the base members.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Data;

public class NetDevDataOLD : NetDevData
{
    /// <summary>
    /// Through a NetDevDataOLD reference these arrays are the derived ones. Code holding the same
    /// object as NetDevData sees the base Passive and Active instead.
    /// </summary>
    [JsonPropertyName("passive")]
    public KnownNetDeviceOLD[] Passive { get; set; }

    [JsonPropertyName("active")]
    public KnownNetDeviceOLD[] Active { get; set; }
}

public class NetDevData
{
    [JsonPropertyName("initial")]
    public bool Initial { get; set; }

    [JsonPropertyName("ipclient")]
    public bool IpClient { get; set; }

    [JsonPropertyName("isrepeater")]
    public bool IsRepeater { get; set; }

    [JsonPropertyName("titledevicedel")]
    public string TitleDeviceDel { get; set; }

    [JsonPropertyName("fbox_other")]
    public object[] FboxOther { get; set; }

    [JsonPropertyName("fbox")]
    public object Fbox { get; set; }

    [JsonPropertyName("backToPage")]
    public string BackToPage { get; set; }

    [JsonPropertyName("passive")]
    public KnownNetDevice[] Passive { get; set; }

    [JsonPropertyName("ispowerline")]
    public bool IsPowerLine { get; set; }

    [JsonPropertyName("titledeviceadd")]
    public string TitleDeviceAdd { get; set; }

    [JsonPropertyName("fbox_title")]
    public string FBoxTitle { get; set; }

    [JsonPropertyName("active")]
    public KnownNetDevice[] Active { get; set; }

    [JsonPropertyName("nexusclient")]
    public bool NexusClient { get; set; }
}

public class KnownNetDeviceOLD : KnownNetDevice
{
    /// <summary>
    /// Hides the IpData-typed Ipv4 of KnownNetDevice, so the static type of the reference decides
    /// which one is read.
    /// </summary>
    [JsonPropertyName("ipv4")]
    public string Ipv4 { get; set; }

    [JsonPropertyName("ipv6")]
    public string Ipv6 { get; set; }
}

public class KnownNetDevice
{
    /// <summary>
    /// Ignored by the serializer, so it is false after deserialization until calling code sets it.
    /// </summary>
    [JsonIgnore]
    public bool IsActive { get; set; }

    [JsonPropertyName("mac")]
    public string Mac { get; set; }

    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("ipv4")]
    public IpData Ipv4 { get; set; }

    [JsonPropertyName("ipv6")]
    public IpData Ipv6 { get; set; }
}

public class IpData
{
    [JsonPropertyName("addrtype")]
    public string AddrType { get; set; }

    [JsonPropertyName("ip")]
    public string Ip { get; set; }
}
