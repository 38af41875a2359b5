/*
 * Holds the router the app is currently working with and turns hub messages into state changes and
 * follow-up messages. Other services set or clear the device, push session ids and report network
 * and address changes. This class records them and uses the _startedRefreshing flag to decide when
 * to publish start or stop requests for data refreshing. The device's firmware version picks an
 * IFirmwareStrategy, and the log and settings calls are passed on to it. The connection stored in
 * AppSettings lets a network change reconnect instead of searching.
 */
namespace RouterGuard.Services;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

public class ActiveFritzBoxService : IStartable
{
	private readonly IAbLog _log;
	private readonly IMessageHub _messageHub;
	private readonly AppSettings _appSettings;
	private readonly StorageService _storageService;
	private readonly ICredentialStorageService _credentialStorageService;

	private FritzBox? _activeFritzBox;
	/// <summary>
	/// True while refreshing has been requested. It makes start and stop requests go out once per
	/// change of state rather than on every message.
	/// </summary>
	private bool _startedRefreshing;

	private IFirmwareStrategy? _firmwareStrategy;

	public ActiveFritzBoxService(IAbLog log, IMessageHub messageHub, AppSettings appSettings, StorageService storageService, ICredentialStorageService credentialStorageService)
	{
		_log = log;
		_messageHub = messageHub;
		_appSettings = appSettings;
		_storageService = storageService;
		_credentialStorageService = credentialStorageService;
		// Subscribing here means messages are handled from the moment the container creates the
		// service, before Start runs.
		this.SubscribeToMessages();
	}

	public bool IsDeviceSet => _activeFritzBox != null;

	/// <summary>
	/// Needs a device and a session id that is neither blank nor made only of '0' characters. An
	/// all-'0' id counts as not logged in.
	/// </summary>
	public bool IsConnected => _activeFritzBox != null && !string.IsNullOrWhiteSpace(this.SessionId) && !this.SessionId.All(x => x == '0');

	public bool IsNewDesign => _activeFritzBox is { IsNewDesign: true };

	public DateTime SessionIdReceivedAt { get; private set; }

	public IPAddress? IP => _activeFritzBox?.IPAddress;

	public string? ModelName => _activeFritzBox?.ModelName;

	public string? ModelDescription => _activeFritzBox?.ModelDescription;

	public string? SessionId { get; private set; }

	public string? UDN => _activeFritzBox?.UDN;

	public Uri? Location => _activeFritzBox?.Location;

	public double? FirmwareVersion { get; private set; }

	/// <summary>
	/// Replaced, not edited, by OwnIPAdressesChanged. Because it starts empty, the first change
	/// reports every address as added.
	/// </summary>
	public List<IPAddress> OwnIpsInSubnet { get; private set; } = new();

	public void Start()
	{
		_log?.Debug("ActiveFritzBoxService started");
	}

	public void SaveFritzBoxConnection(string modelName, string ip, string udn)
	{
		_appSettings.ConnectedDevice = new FritzBoxConnection(modelName, ip, udn);
		_appSettings.Save();
	}

	public FritzBoxConnection? GetFritzBoxConnection()
	{
		return _appSettings.ConnectedDevice;
	}

	public void DeleteFritzBoxConnection()
	{
		_appSettings.ConnectedDevice = null;
		_appSettings.Save();
	}

	public bool IsRouterReachable()
	{
		NetworkInterface? nic = NetworkHelper.GetNetworkInterfaceForIPAddress(_log, this.IP);
		
		// Reachable here means that a local interface serving the router's IP was found and its
		// status is Up.
		bool isRouterReachable = nic is { OperationalStatus: OperationalStatus.Up }; 
		
		_log.Info($"Is Router reachable check result: {isRouterReachable} (IP: {this.IP}, NIC: {nic?.Name} - {nic?.OperationalStatus})");

		return isRouterReachable;
	}
	
	private void SubscribeToMessages()
	{
		_messageHub.Subscribe<OwnIPAdressesChanged>(this.OwnIPAdressesChanged);
		_messageHub.Subscribe<UpdateSessionId>(this.UpdateSessionId);
		// Unlike Disconnect, this keeps the stored connection and the refreshing flag.
		_messageHub.Subscribe<ClearActiveFritzBox>(obj => { _activeFritzBox = null; });
		_messageHub.Subscribe<SetActiveFritzBox>(this.SetActiveFritzBox);
		_messageHub.Subscribe<Disconnect>(this.Disconnect);
		_messageHub.Subscribe<NetworkChanged>(this.NetworkChanged);
		_messageHub.Subscribe<OpenRouterLink>(this.OpenRouterLink);
	}

	private void OpenRouterLink(OpenRouterLink openRouterLink)
	{
		try
		{
			// The sid and lp query values come from the current session and the requested sub
			// page. A failure to open the link is only logged.
			Process.Start(new ProcessStartInfo($"http://{this.Location.Host}/?sid={this.SessionId}&lp={openRouterLink.SubPage}") { UseShellExecute = true });
		}
		catch (Exception ex)
		{
			_log?.Error("Error while opening device link", ex);
		}
	}

	private void OwnIPAdressesChanged(OwnIPAdressesChanged obj)
	{
		// Both differences are taken against the old list before it is replaced. For example, old
		// {A, B} and new {B, C} give removed {A} and added {C}.
		List<IPAddress> removedAdresses = this.OwnIpsInSubnet.Where(ownAddress => !obj.Addresses.Contains(ownAddress)).ToList();
		List<IPAddress> addedAddresses = obj.Addresses.Where(newAddress => !this.OwnIpsInSubnet.Contains(newAddress)).ToList();

		_messageHub.Publish(new UpdateIPHistory(removedAdresses, addedAddresses, DateTime.Now));
			
		this.OwnIpsInSubnet = obj.Addresses;
	}

	private void UpdateSessionId(UpdateSessionId obj)
	{
		this.UpdateSessionIdInternal(obj.SessionId);
	}

	private void Disconnect(Disconnect obj)
	{
		_activeFritzBox = null;
		// Resetting the flag lets the next connected session send a fresh start request. Deleting
		// the stored connection makes the next network change search for devices instead of
		// reconnecting.
		_startedRefreshing = false;
		this.DeleteFritzBoxConnection();
	}

	private void NetworkChanged(NetworkChanged obj)
	{
		if (this.IsDeviceSet == false)
		{
			var connection = this.GetFritzBoxConnection();

			if (connection == null)
			{
				_log.Info($"Network change detected. Starting device search");
				_messageHub.Publish(new DeviceSearchRequested());
			}
			else
			{
				_log.Info($"Network change detected. Trying to reconnect to stored FritzBoxConnection");
				_messageHub.Publish(new ConnectToStoredConnection(connection));
			}
		}
		else
		{
			//router IPs can be changed by users -> check for each network change
			
			_log.Info($"Network change check if router is reachable (IP: {this.IP})");

			// Reachable while not refreshing starts refreshing. Unreachable while refreshing stops
			// it and shows the not-in-network notice. The other two cases publish nothing.
			if (this.IsRouterReachable())
			{
				if (_startedRefreshing == false)
				{
					_log.Info($"Network change triggered start refreshing (IP: {this.IP})");
					_startedRefreshing = true;
					_messageHub.Publish(new StartRefreshingFritzBoxData());
				}
			}
			else if (_startedRefreshing)
			{
				_log.Info($"Network change triggered stop refreshing (IP: {this.IP})");
				_startedRefreshing = false;
				_messageHub.Publish(new StopRefreshingFritzBoxData(true));
				_messageHub.Publish(new ShowNotification(NotificationType.NotInNetwork, null));
			}
		}
	}

	private void UpdateSessionIdInternal(string sessionId)
	{
		// Session ids that arrive with no device set are dropped, and SessionId and its timestamp
		// stay unchanged.
		if (this.IsDeviceSet == false)
		{
			return;
		}
			
		this.SessionId = sessionId;
		this.SessionIdReceivedAt = DateTime.UtcNow;

		if (this.IsConnected)
		{
			if (_startedRefreshing == false)
			{
				_startedRefreshing = true;
				_messageHub.Publish(new StartRefreshingFritzBoxData());
			}
		}
		else
		{
			// The stop request goes out on every update that is not connected, even when
			// refreshing was not running.
			_startedRefreshing = false;
			_messageHub.Publish(new StopRefreshingFritzBoxData(false));
		}
	}

	private void SetActiveFritzBox(SetActiveFritzBox obj)
	{
		_activeFritzBox = obj.FritzBox;
		// Version and strategy are set before ActiveFritzBoxChanged is published, so handlers of
		// that message already see the new values.
		this.SetFirmwareVersion();
		_log?.Debug("Active FritzBox changed to: '" + _activeFritzBox.ModelName + "'");

		_messageHub.Publish(new ActiveFritzBoxChanged());
	}

	private void SetFirmwareVersion()
	{
		try
		{
			// Invariant culture fixes the dot as decimal separator, so "7.57" parses as 7.57 under
			// any locale. A parse failure leaves FirmwareVersion null, and the factory then
			// receives null.
			this.FirmwareVersion = Double.Parse(_activeFritzBox.FirmwareVersion, CultureInfo.InvariantCulture);
		}
		catch (Exception ex)
		{
			_log?.Error($"Error while parsing firmware version {this.FirmwareVersion}", ex);
			this.FirmwareVersion = null;
		}

		this.InitFirmwareStrategy();
	}
	
	private void InitFirmwareStrategy()
	{
		_firmwareStrategy = FirmwareStrategyFactory.GetFirmwareStrategy(this.FirmwareVersion, _log, _storageService, _credentialStorageService);
	}

	internal string? RetrieveLogResponse()
	{
		// These members hand the call to the strategy chosen for the current firmware.
		// _firmwareStrategy is only assigned through SetActiveFritzBox, so that must run first.
		return _firmwareStrategy.RetrieveLogResponse(this);
	}

	internal bool IsValidLogResponse(string response)
	{
		return _firmwareStrategy.IsValidLogResponse(response);
	}

	internal (List<ILogEntry> result, bool? extendedWifiLoggingResult) ProcessLogResponse(string response, IAbLog logTypesLog)
	{
		return _firmwareStrategy.ProcessLogResponse(response, logTypesLog);
	}

	internal bool? RetrieveExtendedWifiLogging()
	{
		return _firmwareStrategy.RetrieveExtendedWifiLogging(this);
	}

	public IEnumerable<ISetting> GetSettings()
	{
		return _firmwareStrategy.GetSettings();
	}
}
