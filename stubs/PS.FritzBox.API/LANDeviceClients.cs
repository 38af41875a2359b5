// Stand-in for the PS.FritzBox.API library: TR-064 WLANConfiguration and Hosts services.
using System.Threading.Tasks;

namespace PS.FritzBox.API.LANDevice
{
    public class WLANConfigurationClient
    {
        private readonly SoapClient _soap;

        public WLANConfigurationClient(string url, int timeout, string username, string password)
            : this(1, url, timeout, username, password)
        {
        }

        protected WLANConfigurationClient(int serviceNumber, string url, int timeout, string username, string password)
        {
            _soap = new SoapClient(url, $"urn:dslforum-org:service:WLANConfiguration:{serviceNumber}",
                $"/upnp/control/wlanconfig{serviceNumber}", timeout, username, password);
        }

        public async Task<WLANInfo> GetInfoAsync()
        {
            var result = await _soap.InvokeAsync("GetInfo").ConfigureAwait(false);
            // The TR-064 GetInfo action answers with more out arguments than these two, such as
            // the status and channel, but this stub keeps only NewEnable and NewSSID and drops the
            // rest.
            return new WLANInfo
            {
                Enabled = SoapClient.ToBool(SoapClient.Get(result, "NewEnable")),
                Config = new WLANConfig { SSID = SoapClient.Get(result, "NewSSID") }
            };
        }

        public Task SetEnableAsync(bool enable)
        {
            return _soap.InvokeAsync("SetEnable", ("NewEnable", enable ? "1" : "0"));
        }

        public async Task<SecurityKeyConfig> GetSecurityKeysAsync()
        {
            var result = await _soap.InvokeAsync("GetSecurityKeys").ConfigureAwait(false);
            return new SecurityKeyConfig
            {
                PreSharedKey = SoapClient.Get(result, "NewPreSharedKey"),
                KeyPassphrase = SoapClient.Get(result, "NewKeyPassphrase")
            };
        }

        public Task SetSecurityKeysAsync(SecurityKeyConfig config)
        {
            return _soap.InvokeAsync("SetSecurityKeys",
                ("NewWEPKey0", ""), ("NewWEPKey1", ""), ("NewWEPKey2", ""), ("NewWEPKey3", ""),
                ("NewPreSharedKey", config.PreSharedKey), ("NewKeyPassphrase", config.KeyPassphrase));
        }
    }

    public class WLANConfigurationClient2 : WLANConfigurationClient
    {
        public WLANConfigurationClient2(string url, int timeout, string username, string password)
            : base(2, url, timeout, username, password)
        {
        }
    }

    public class WLANConfigurationClient3 : WLANConfigurationClient
    {
        public WLANConfigurationClient3(string url, int timeout, string username, string password)
            : base(3, url, timeout, username, password)
        {
        }
    }

    /// <summary>
    /// In and out arguments of Get/SetSecurityKeys; the WEP keys are sent empty.
    /// </summary>
    public class SecurityKeyConfig
    {
        public string PreSharedKey { get; set; }

        public string KeyPassphrase { get; set; }
    }

    public class WLANInfo
    {
        public bool Enabled { get; set; }

        public WLANConfig Config { get; set; }
    }

    public class WLANConfig
    {
        public string SSID { get; set; }
    }

    public class HostsClient
    {
        private readonly SoapClient _soap;

        public HostsClient(string url, int timeout, string username, string password)
        {
            _soap = new SoapClient(url, "urn:dslforum-org:service:Hosts:1", "/upnp/control/hosts", timeout, username, password);
        }

        public Task SetFriendlyNameAsync(string macAddress, string name)
        {
            return _soap.InvokeAsync("X_AVM-DE_SetHostNameByMACAddress", ("NewMACAddress", macAddress), ("NewHostName", name));
        }

        public async Task<HostInfo> GetInfoAsync()
        {
            var result = await _soap.InvokeAsync("X_AVM-DE_GetInfo").ConfigureAwait(false);
            return new HostInfo
            {
                FriendlynameMinChars = SoapClient.ToInt(SoapClient.Get(result, "NewX_AVM-DE_FriendlynameMinChars")),
                FriendlynameMaxChars = SoapClient.ToInt(SoapClient.Get(result, "NewX_AVM-DE_FriendlynameMaxChars")),
                HostnameAllowedChars = SoapClient.Get(result, "NewX_AVM-DE_HostnameAllowedChars") ?? string.Empty
            };
        }
    }

    public class HostInfo
    {
        public int FriendlynameMinChars { get; set; }

        public int FriendlynameMaxChars { get; set; }

        public string HostnameAllowedChars { get; set; }
    }
}
