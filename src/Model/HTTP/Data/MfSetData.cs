/*
 * Holds the "data" object of MfSetResponse. Booleans, strings and ints are bound directly, while
 * letsencryptState and boxuser are left as object and arrive as raw JSON elements. Missing keys
 * keep the defaults false, null or 0.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP.Data;

public class MfSetData
{
    [JsonPropertyName("letsencryptEnabled")]
    public bool LetsEncryptEnabled { get; set; }

    [JsonPropertyName("httpsEnabled")]
    public bool HttpsEnabled { get; set; }

    [JsonPropertyName("mfBoxuserUid")]
    public string MfBoxUserUid { get; set; }

    [JsonPropertyName("opmode")]
    public string OpMode { get; set; }

    [JsonPropertyName("mfEmail")]
    public string MfEmail { get; set; }

    /// <summary>
    /// Read as a JSON number; a quoted value throws, unlike TimeTillLogout.
    /// </summary>
    [JsonPropertyName("httpsPort")]
    public int HttpsPort { get; set; }

    [JsonPropertyName("mfEnabled")]
    public bool MfEnabled { get; set; }

    [JsonPropertyName("letsencryptState")]
    public object LetsEncryptState { get; set; }

    /// <summary>
    /// Bound as a string, so a numeric error code in the JSON would not bind and would fail
    /// deserialization.
    /// </summary>
    [JsonPropertyName("letsencryptErrCode")]
    public string LetsEncryptErrorCode { get; set; }

    /// <summary>
    /// Reads under the same number rule as HttpsPort, as does MfState below.
    /// </summary>
    [JsonPropertyName("syncState")]
    public int SyncState { get; set; }

    [JsonPropertyName("isPrivateIp")]
    public bool IsPrivateIp { get; set; }

    [JsonPropertyName("boxuser")]
    public object BoxUser { get; set; }

    [JsonPropertyName("mfState")]
    public int MfState { get; set; }

    [JsonPropertyName("dyndnsAddr")]
    public string DynDnsAddress { get; set; }
}
