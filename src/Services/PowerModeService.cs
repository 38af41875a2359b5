/*
 * Reacts to Windows suspend and resume by stopping or restarting router data refreshing through
 * the message hub. Start attaches the SystemEvents handler and Dispose detaches it. After a
 * resume, the handler asks ActiveFritzBoxService whether the router is reachable.
 */
namespace RouterGuard.Services;

using System;
using System.Windows;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using Microsoft.Win32;
using RouterGuard.Model.Messages;

public class PowerModeService : IStartable, IDisposable
{
	private readonly IAbLog _log;
	private readonly IMessageHub _messageHub;
	private readonly ActiveFritzBoxService _activeFritzBoxService;

	public PowerModeService(IAbLog log, IMessageHub messageHub, ActiveFritzBoxService activeFritzBoxService)
	{
		_log = log;
		_messageHub = messageHub;
		_activeFritzBoxService = activeFritzBoxService;
		this.SubscribeToMessages();
	}

	public void Start()
	{
		try
		{
			// If attaching fails, the error is logged and the service receives no power
			// notifications.
			SystemEvents.PowerModeChanged += this.SystemEvents_PowerModeChanged;
			_log?.Debug("PowerModeService started");
		}
		catch (Exception ex)
		{
			_log?.Error("Error while trying to set up listener for power mode changes", ex);
		}
	}

	public void Dispose()
	{
		SystemEvents.PowerModeChanged -= this.SystemEvents_PowerModeChanged;
		_log?.Debug("PowerModeService disposed");
	}

	private void SubscribeToMessages()
	{
	}

	private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
	{
		_log?.Info($"PowerMode change detected: {e.Mode}");

		switch (e.Mode)
		{
			case PowerModes.Resume:
			{
				// After a resume the network may not be back yet, so refreshing starts only when
				// the router's interface is up. Otherwise the not-in-network notice is shown.
				if (_activeFritzBoxService.IsRouterReachable())
				{
					_log?.Info("Router reachable. Start monitoring after PowerMode change");
					_messageHub.Publish(new StartRefreshingFritzBoxData());
				}
				else
				{
					_log?.Info("Router not reachable. Keep monitoring off after PowerMode change");
					_messageHub.Publish(new ShowNotification(Model.Enums.NotificationType.NotInNetwork, null));
				}
					
				break;
			}
			case PowerModes.Suspend:
			{
				_log?.Info("Turning off monitoring after PowerMode change");
				_messageHub.Publish(new StopRefreshingFritzBoxData(false));
				break;
			}
		}
			
		// Published for every mode, including modes the switch ignores such as StatusChange.
		_messageHub.Publish(new PowerModeChanged(e.Mode));
	}
}
