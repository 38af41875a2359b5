/*
 * Maps the "data" object of InfoResponse onto properties with System.Text.Json, each bound by its
 * JsonPropertyName key. Text entries are strings and Comfort binds to a typed class. The other
 * sections are declared as object, so with default options the serializer keeps them as raw
 * JsonElement values that callers must inspect themselves. No property is required, so a key the
 * reply leaves out stays null.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Data;

public class InfoData
{
    [JsonPropertyName("naslink")]
    public string NasLink { get; set; }

    [JsonPropertyName("fritzos")]
    public object FritzOs { get; set; }

    [JsonPropertyName("webdav")]
    public string WebDav { get; set; }

    [JsonPropertyName("MANUAL_URL")]
    public string ManualUrl { get; set; }

    [JsonPropertyName("AVM_URL")]
    public string AvmUrl { get; set; }

    [JsonPropertyName("language")]
    public string Language { get; set; }

    [JsonPropertyName("usbconnect")]
    public string UsbConnect { get; set; }

    [JsonPropertyName("foncalls")]
    public object FonCalls { get; set; }

    [JsonPropertyName("vpn")]
    public object Vpn { get; set; }

    [JsonPropertyName("internet")]
    public object Internet { get; set; }

    [JsonPropertyName("dsl")]
    public object Dsl { get; set; }

    [JsonPropertyName("SERVICEPORTAL_URL")]
    public string ServicePortalUrl { get; set; }

    /// <summary>
    /// The only section bound to a concrete class. A shape mismatch here fails the whole
    /// InfoResponse, while the object-typed sections accept any JSON.
    /// </summary>
    [JsonPropertyName("comfort")]
    public Comfort Comfort { get; set; }

    [JsonPropertyName("changelog")]
    public object Changelog { get; set; }

    [JsonPropertyName("wan")]
    public object Wan { get; set; }

    [JsonPropertyName("tamcalls")]
    public object TamCalls { get; set; }

    [JsonPropertyName("lan")]
    public object Lan { get; set; }

    [JsonPropertyName("usb")]
    public object Usb { get; set; }

    [JsonPropertyName("fonnum")]
    public object FonNum { get; set; }

    [JsonPropertyName("net")]
    public object Net { get; set; }

    [JsonPropertyName("NEWSLETTER_URL")]
    public string NewsletterUrl { get; set; }

    [JsonPropertyName("dect")]
    public object Dect { get; set; }

    [JsonPropertyName("wlan")]
    public object Wlan { get; set; }
}
