using AbCommons.ViewModels;
using Easy.MessageHub;
using RouterGuard.Model;
using RouterGuard.Model.Messages;

namespace RouterGuard.ViewModel.ViewModels;

/// <summary>
/// A row of the device whitelist: a network device and whether the user ignores it.
/// </summary>
public class NetworkDeviceViewModel : BaseViewModel
{
    private readonly IMessageHub _messageHub;
    private bool _isIgnored;

    public NetworkDevice NetworkDevice { get; }

    /// <summary>
    /// Set by the user's switch; StorageService stores the change.
    /// </summary>
    public bool IsIgnored
    {
        get => _isIgnored;
        set
        {
            if (SetProperty(ref _isIgnored, value))
            {
                _messageHub.Publish(new IgnoreDevice(NetworkDevice, value));
            }
        }
    }

    public NetworkDeviceViewModel(IMessageHub messageHub, NetworkDevice networkDevice, bool isIgnored)
    {
        _messageHub = messageHub;
        NetworkDevice = networkDevice;
        _isIgnored = isIgnored;
    }
}
