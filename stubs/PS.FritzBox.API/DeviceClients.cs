// Stand-in for the PS.FritzBox.API library: TR-064 DeviceInfo and UserInterface services.
using System;
using System.Threading.Tasks;

namespace PS.FritzBox.API
{
    public class DeviceInfoClient
    {
        private readonly SoapClient _soap;

        public DeviceInfoClient(string url, int timeout) : this(url, timeout, null, null)
        {
        }

        public DeviceInfoClient(string url, int timeout, string username, string password)
        {
            _soap = new SoapClient(url, "urn:dslforum-org:service:DeviceInfo:1", "/upnp/control/deviceinfo", timeout, username, password);
        }

        public async Task<int> GetSecurityPortAsync()
        {
            var result = await _soap.InvokeAsync("GetSecurityPort").ConfigureAwait(false);
            return int.Parse(SoapClient.Get(result, "NewSecurityPort"));
        }

        public async Task<DeviceLogPathInfo> GetDeviceLogPathAsync()
        {
            var result = await _soap.InvokeAsync("X_AVM-DE_GetDeviceLogPath").ConfigureAwait(false);
            return new DeviceLogPathInfo { NewDeviceLogPath = SoapClient.Get(result, "NewDeviceLogPath") };
        }
    }

    public class DeviceLogPathInfo
    {
        public string NewDeviceLogPath { get; set; }
    }

    /// <summary>
    /// Values of NewX_AVM-DE_AutoUpdateMode; the numbers follow the order of the wire values.
    /// </summary>
    public enum AutoUpdateMode
    {
        Off = 0,
        All = 1,
        Important = 2,
        Check = 3
    }

    public class XUpdateInfo
    {
        public AutoUpdateMode AutoUpdateMode { get; set; }
    }

    public class UserInterfaceClient
    {
        private readonly SoapClient _soap;

        public UserInterfaceClient(string url, int timeout, string username, string password)
        {
            _soap = new SoapClient(url, "urn:dslforum-org:service:UserInterface:1", "/upnp/control/userif", timeout, username, password);
        }

        public async Task<XUpdateInfo> GetUpdateInfoAsync()
        {
            var result = await _soap.InvokeAsync("X_AVM-DE_GetInfo").ConfigureAwait(false);
            var mode = SoapClient.Get(result, "NewX_AVM-DE_AutoUpdateMode");
            return new XUpdateInfo
            {
                AutoUpdateMode = Enum.TryParse(mode, true, out AutoUpdateMode parsed) ? parsed : AutoUpdateMode.Off
            };
        }
    }
}
