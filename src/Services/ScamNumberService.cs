/*
 * Keeps the scam number list current by reacting to two hub messages. A settings change can
 * trigger an immediate fetch, and each refresh of the barring list triggers one when the last
 * fetch is more than a day old. A fetch downloads JSON call barring entries, prefixes their names
 * and publishes them as a BlockNumbers message. _lastFetch is the state shared by both paths.
 */
namespace RouterGuard.Services;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;

/// <summary>
/// While the scam number service is switched on, fetches the list of scam numbers once a day,
/// after the router's barring list has been read, and hands it on for blocking.
/// </summary>
public class ScamNumberService : IStartable
{
	private readonly IAbLog _log;
	private readonly IMessageHub _messageHub;
	private readonly AppSettings _appSettings;
	/// <summary>
	/// MinValue means nothing has been fetched since the service was last switched off; switching
	/// it on then fetches at once.
	/// </summary>
	private DateTime _lastFetch = DateTime.MinValue;

	public ScamNumberService(IAbLog log, IMessageHub messageHub, AppSettings appSettings)
	{
		_log = log;
		_messageHub = messageHub;
		_appSettings = appSettings;
	}

	public void Start()
	{
		_messageHub.Subscribe<AppSettingsChanged>(_ => AppSettingsChanged());
		_messageHub.Subscribe<DataRefreshed>(x =>
		{
			if (x.DataType == DataType.BarringCalls && DateTime.UtcNow - _lastFetch > TimeSpan.FromDays(1))
			{
				FetchScamNumbers();
			}
		});
		_log?.Debug("ScamNumberService started");
	}

	private void AppSettingsChanged()
	{
		if (!_appSettings.ScamNumberServiceActive)
		{
			_lastFetch = DateTime.MinValue;
		}
		else if (_lastFetch == DateTime.MinValue)
		{
			FetchScamNumbers();
		}
	}

	private async void FetchScamNumbers()
	{
		if (!_appSettings.ScamNumberServiceActive)
		{
			return;
		}

		// Stamped before the request, so a failed or empty fetch also waits more than a day before
		// a barring-list refresh retries it.
		_lastFetch = DateTime.UtcNow;
		try
		{
			using var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Constants.DefaultTimeout) };
			var entries = await client.GetFromJsonAsync<List<CallBarringEntry>>(_appSettings.ScamNumberEndpoint);
			_log?.Info($"Scam number list fetched: {entries?.Count} entries");
			if (entries == null || entries.Count == 0)
			{
				return;
			}

			entries.ForEach(x => x.Name = Constants.ScamNumberPrefix + x.Name);
			_messageHub.Publish(new BlockNumbers(entries));
		}
		catch (Exception e)
		{
			_log?.Error("Error while fetching the scam number list", e);
		}
	}
}
