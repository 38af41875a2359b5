/*
 * Opens the vendor's online-update download page in the default browser whenever a
 * StartFirmwareUpdate message arrives, choosing the German or English page from the selected UI
 * language.
 */
namespace RouterGuard.Services;

using System;
using System.Diagnostics;
using AbLog.Commons.Interfaces;
using AbLanguage;
using Autofac;
using Easy.MessageHub;
using RouterGuard.Model.Messages;

public class AvmWebsiteAccessService : IStartable
{
	private readonly IAbLog _log;
	private readonly IMessageHub _messageHub;
	private readonly Language _language;

	public AvmWebsiteAccessService(IAbLog log, IMessageHub messageHub, Language language)
	{
		_log = log;
		_messageHub = messageHub;
		_language = language;
		this.SubscribeToMessages();
	}

	public void Start()
	{
		_log?.Debug("AvmWebsiteAccessService started");
	}

	private void SubscribeToMessages()
	{
		_messageHub.Subscribe<StartFirmwareUpdate>(this.OpenUpdatePage);
	}

	private void OpenUpdatePage(StartFirmwareUpdate obj)
	{
		if (_language.IsGermanSelected)
		{
			// UseShellExecute hands the address to the system's default browser; without it, .NET
			// would try to run the address as a program.
			Process.Start(new ProcessStartInfo("https://avm.de/service/downloads/online-update/") { UseShellExecute = true });
		}
		else
		{
			Process.Start(new ProcessStartInfo("https://en.avm.de/service/downloads/online-update/") { UseShellExecute = true });
		}
	}
}
