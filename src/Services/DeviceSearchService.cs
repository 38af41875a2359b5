/*
 * Finds devices on the local networks with SSDP multicast and reports them over the message hub.
 * Start logs the interfaces, hooks the operating system's network change events and subscribes to
 * hub messages. A DeviceSearchRequested message runs ScanForFritzboxes, which collects one IPv4
 * address per usable adapter and starts one background search per address. Each search binds a UDP
 * client to that address, joins the multicast group, sends one request, listens for 20 seconds and
 * publishes DeviceFound for each new device. The shared counters and _searchOngoing make a request
 * that arrives mid-scan skip, and let the last network to finish publish DeviceSearchFinished.
 */
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PS.FritzBox.API;
using RouterGuard.Model;
using RouterGuard.Model.Messages;
using RouterGuard.Helper;

namespace RouterGuard.Services
{
  /// <summary>
  /// Autofac calls Start through IStartable when the container is built.
  /// </summary>
  public class DeviceSearchService : IStartable
  {
    private readonly IAbLog _log;
    private readonly IMessageHub _messageHub;

    /// <summary>
    /// _networksToSearch is set from the address count of a scan; each network's search
    /// increments _networksSearchFinished when it ends, until they match.
    /// </summary>
    private int _networksToSearch;
    /// <summary>
    /// Only changed with Interlocked.Increment, because the per-network continuations can run on
    /// different threads at the same time.
    /// </summary>
    private int _networksSearchFinished;
    /// <summary>
    /// Set when a scan starts. Cleared when the last network finishes, or at once when there is no
    /// address to search. A DeviceSearchRequested that arrives while it is set is dropped, not
    /// queued.
    /// </summary>
    private bool _searchOngoing;
    /// <summary>
    /// True between a Suspend and a Resume power-mode message. While it is set, address and
    /// availability changes are logged but not forwarded as NetworkChanged.
    /// </summary>
    private bool _ignoreNetworkChanges;

    public DeviceSearchService(IAbLog log, IMessageHub messageHub)
    {
      _log = log;
      _messageHub = messageHub;
    }

    public void Start()
    {
      // Only logs each interface's name and operational status; nothing here feeds the search.
      GatherNetworkInformation();

      NetworkChange.NetworkAddressChanged += IPAddressChanged;
      NetworkChange.NetworkAvailabilityChanged += AvailabilityChanged;
      SubscribeToMessages();

      _log?.Debug("DeviceSearchService started");
    }

    private void GatherNetworkInformation()
    {
      var networkInformation = new StringBuilder();

      networkInformation.AppendLine("--- Network interfaces found---");
      foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
      {
        networkInformation.AppendLine($"{networkInterface.Name} Status: {networkInterface.OperationalStatus}");
      }

      networkInformation.AppendLine("--- ---");
      _log.Info(networkInformation.ToString());
    }

    private void IPAddressChanged(object sender, EventArgs e)
    {
      if (_ignoreNetworkChanges)
      {
        _log.Debug("IP address change detected (Ignored)");
        return;
      }

      _log.Info("IP address change detected");
      _messageHub.Publish(new LogTelemetry("connection", "changed", "ipaddress", 0, false));
      // Both operating system events lead to the same NetworkChanged message; only the telemetry
      // label tells them apart.
      _messageHub.Publish(new NetworkChanged());
    }

    private void AvailabilityChanged(object sender, EventArgs e)
    {
      if (_ignoreNetworkChanges)
      {
        _log.Debug("Network availability change detected (Ignored)");
        return;
      }

      _log.Info("Network availability change detected");
      _messageHub.Publish(new LogTelemetry("connection", "changed", "availability", 0, false));
      _messageHub.Publish(new NetworkChanged());
    }

    private void SubscribeToMessages()
    {
      _messageHub.Subscribe<DeviceSearchRequested>(e => ScanForFritzboxes());
      // The returned list is discarded here; the call is made for the OwnIPAdressesChanged message
      // it publishes.
      _messageHub.Subscribe<UpdateOwnIpAddresses>(e => GetUnicastResponseAddresses());
      _messageHub.Subscribe<PowerModeChanged>(PowerModeChanged);
    }

    private void PowerModeChanged(PowerModeChanged message)
    {
      // Power modes other than Resume and Suspend leave the flag as it was.
      switch (message.PowerMode)
      {
        case PowerModes.Resume:
          _ignoreNetworkChanges = false;
          break;
        case PowerModes.Suspend:
          _ignoreNetworkChanges = true;
          break;
      }
    }

    private void ScanForFritzboxes()
    {
      if (_searchOngoing)
      {
        _log?.Debug("Device search already ongoing. Skipping");
        return;
      }

      _searchOngoing = true;
      _networksToSearch = 0;
      _networksSearchFinished = 0;
      _log?.Info("Start searching devices");
      _messageHub.Publish(new DeviceSearchStarted());

      var ownIpAdresses = GetUnicastResponseAddresses();
      // Example: two usable adapters give _networksToSearch = 2, and the second continuation to
      // run raises _networksSearchFinished to 2 and ends the scan.
      _networksToSearch = ownIpAdresses.Count;
      // With no address, no task runs and no continuation would ever clear the flag. The end is
      // announced here, or every later scan would be skipped.
      if (ownIpAdresses.Count == 0)
      {
        _searchOngoing = false;
        _log?.Debug("Device search finished");
        _messageHub.Publish(new DeviceSearchFinished());
        return;
      }

      foreach (var ipAddress in ownIpAdresses)
      {
        // One background task per address. The loop does not wait for them, so ScanForFritzboxes
        // returns while the searches are still running.
        Task.Run(() =>
        {
          _log?.Debug($"Start searching for IP address '{ipAddress}'");

          using var client = new UdpClient(ipAddress.AddressFamily);
          client.MulticastLoopback = false;
          var socket = client.Client;
          var isIp4 = ipAddress.AddressFamily == AddressFamily.InterNetwork;
          if (isIp4)
          {
            // Picks the adapter for outgoing IPv4 multicast by its address bytes.
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface,
              ipAddress.GetAddressBytes());
          }
          else
          {
            // IPv6 picks the outgoing interface by index instead, taken from the address's ScopeId
            // as four bytes.
            byte[] interfaceIndex = BitConverter.GetBytes((int)ipAddress.ScopeId);
            socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastInterface, interfaceIndex);
          }

          // ReuseAddress and ExclusiveAddressUse are set before Bind, because they only affect a
          // socket that is not yet bound.
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

          // FRITZ!Box announces itself via the SSDP protocol(Simple Service Discovery Protocol)
          // It uses port 1900 (Announcement is passive) requests are sent on port 1901
          socket.ReceiveBufferSize = int.MaxValue;
          client.ExclusiveAddressUse = false;
          // Binding to the adapter's own address means unicast replies to this network's request
          // arrive on this client. The same address is read back later as LocalEndPoint for
          // DeviceFound.
          socket.Bind(new IPEndPoint(ipAddress, 1901));

          try
          {
            // Joining the group lets the socket also receive multicast announcements, not only
            // replies sent straight to it.
            var broadCast = isIp4 ? UpnpBroadcast.CreateIpV4Broadcast() : UpnpBroadcast.CreateIpV6Broadcast();
            if (isIp4)
            {
              socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
                new MulticastOption(broadCast.IpAdress));
            }
            else
            {
              socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership,
                new IPv6MulticastOption(broadCast.IpAdress, ipAddress.ScopeId));
            }
            // Send and receive run as separate tasks so that listening does not wait for the send
            // to complete.
            var sendTask = Task.Run(() => SendBroadcast(client, broadCast));
            var receiveTask = Task.Run(() => ReceiveBroadcast(client));
            // Blocking on both keeps the client open for the whole receive window, since the using
            // declaration disposes it when this lambda returns.
            sendTask.Wait();
            receiveTask.Wait();
          }
          catch (Exception e)
          {
            // Errors after set-up are caught here, so the task ends normally and the continuation
            // only counts it as finished.
            _log?.Error($"Error while searching for devices for IP address '{ipAddress}'", e);
          }
        }).ContinueWith(task =>
        {
          // A socket set-up that failed before the try ends the task here.
          if (task.IsFaulted)
          {
            _log?.Error($"Error while searching for devices for IP address '{ipAddress}'", task.Exception);
          }

          // The last network to finish, or to fail, clears _searchOngoing and announces the end of
          // the whole search.
          if (Interlocked.Increment(ref _networksSearchFinished) == _networksToSearch)
          {
            _searchOngoing = false;
            _log?.Debug("Device search finished");
            _messageHub.Publish(new DeviceSearchFinished());
          }
        });
      }
    }

    /// <summary>
    /// Returns at most one address per adapter: the first IPv4 unicast address of each adapter that
    /// supports multicast, is up and is not loopback. It publishes OwnIPAdressesChanged on every
    /// call, even when the list is empty.
    /// </summary>
    private List<IPAddress> GetUnicastResponseAddresses()
    {
      _log?.Info("Getting own IP addresses");
      var ownIpAddresses = new List<IPAddress>();
      foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
      {
        if (adapter.SupportsMulticast && adapter.OperationalStatus == OperationalStatus.Up &&
            adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
        {
          var ipAddress = GetUnicastAddress(adapter.GetIPProperties());
          // IPAddress.None is how GetUnicastAddress reports an adapter with no IPv4 address, so
          // such adapters are skipped.
          if (ipAddress != null && ipAddress != IPAddress.None && !ipAddress.IsIPv6LinkLocal)
            ownIpAddresses.Add(ipAddress);
        }
      }
      _messageHub.Publish(new OwnIPAdressesChanged(ownIpAddresses));

      return ownIpAddresses;
    }

    /// <summary>
    /// Returns IPAddress.None rather than null when no IPv4 unicast address exists.
    /// </summary>
    private static IPAddress GetUnicastAddress(IPInterfaceProperties properties)
    {
      var ipAddress = IPAddress.None;
      foreach (var uniCast in properties.UnicastAddresses)
      {
        if (uniCast.Address.AddressFamily == AddressFamily.InterNetwork)
        {
          ipAddress = uniCast.Address;
          break;
        }
      }

      return ipAddress;
    }

    private static void SendBroadcast(UdpClient client, UpnpBroadcast broadcast)
    {
      // Sends a single request containing only the first ContentLength bytes of Content.
      client.Send(broadcast.Content, broadcast.ContentLength, broadcast.IpEndPoint);
    }

    /// <summary>
    /// Turns any receive failure, such as the client being disposed, into a default result with a
    /// null Buffer, which ReceiveBroadcast skips.
    /// </summary>
    private static async Task<UdpReceiveResult> SafeReceiveAsync(UdpClient client)
    {
      try
      {
        return await client.ReceiveAsync();
      }
      catch
      {
        // ignore
      }

      return default;
    }

    private void ReceiveBroadcast(UdpClient client)
    {
      // The window lasts 20 seconds from here no matter how many replies arrive. The same timer
      // task is raced against every receive.
      var timer = Task.Delay(TimeSpan.FromSeconds(20));
      var resultList = new List<FritzBox>();
      while (!timer.IsCompleted)
      {
        FritzBox device;
        var tr64DataReader = new Tr64DataReader();
        var receiveTask = SafeReceiveAsync(client);
        // Blocks until a datagram arrives or the window closes. A receive still pending at the
        // deadline is abandoned.
        var ret = Task.WhenAny(receiveTask, timer).Result;
        if (ret == receiveTask)
        {
          var received = receiveTask.Result;
          if (received.Buffer != null && received.Buffer.Length > 0)
          {
            // Replies are decoded as ASCII text before parsing.
            var fullReply = Encoding.ASCII.GetString(received.Buffer, 0, received.Buffer.Length);
            device = FritzBox.ParseResponse(_log, received.RemoteEndPoint.Address, fullReply);
            // Duplicates are matched by BaseUrl, so repeated announcements from one device within
            // the window produce a single DeviceFound.
            if (device != null && resultList.All(res => res.BaseUrl != device.BaseUrl))
            {
              _log?.Debug($"Device found {device}");

              // Parse device infos in Task
              // Using a Task as Web.DownloadString() seems to loose the current operation context on .NET Core version
              Task.Run(async () => { return await tr64DataReader.ReadDeviceInfoAsync(device); })
                .ContinueWith(task =>
                {
                  // Runs after ReadDeviceInfoAsync completes. A fault there is rethrown by
                  // task.Result and only logged at debug level.
                  try
                  {
                    task.Result.Item1.ParseTR64Desc(task.Result.Item2);
                    _log?.Debug($"Device infos parsed for device '{device.Location.Host}'");
                  }
                  catch (Exception e)
                  {
                    _log?.Debug($"Error while parsing device info for device '{device.Location.Host}'", e);
                  }
                });

              // DeviceFound is published without waiting for the TR-64 parse, which runs on a
              // separate task that is not awaited.
              resultList.Add(device);
              // The bound local address tells subscribers which network the device was found on.
              _messageHub.Publish(new DeviceFound(device, ((IPEndPoint)client.Client.LocalEndPoint).Address));
            }
          }
        }
      }

      // Telemetry for each found device is sent only after the window has closed.
      resultList.ForEach(fb => _messageHub.Publish(new LogTelemetry("device", "detected", fb.ModelDescription, 0, false)));

      _log?.Debug($"Device search finished for network of local IP address '{client.Client.LocalEndPoint}' (Found devices: {resultList.Count})");
    }
  }
}
