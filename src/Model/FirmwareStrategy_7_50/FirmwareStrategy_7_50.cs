using System.Collections.Generic;
using AbLog.Commons.Interfaces;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model.HTTP;
using RouterGuard.Services;

namespace RouterGuard.Model.FirmwareStrategy_7_50;

/// <summary>
/// Represents the firmware strategy for managing operations specific to firmware version 7.50.
/// This strategy provides methods for aligning with firmware-specific features and behavior, such as
/// updating configurations, resolving logging options, and managing firmware-specific settings.
/// It encapsulates all firmware-specific logic to ensure compatibility with the router's firmware 7.50
/// and enhances modularity by decoupling domain-specific operations from the core services.
/// </summary>
public class FirmwareStrategy_7_50 : IFirmwareStrategy
{
	/// <summary>
	/// Holds a list of settings that can be managed within the firmware strategy.
	/// The settings are specific to firmware version 7.50 and handle aspects such as
	/// Wi-Fi configurations, data retrieval, and application behaviors.
	/// These settings are integral to the operation and management of the FritzBox
	/// firmware, enabling dynamic updates and interaction with the firmware services.
	/// </summary>
	private readonly List<ISetting> _settings;
	
	/// <summary>
	/// Provides logging capabilities for the strategy by serving as a central logger for firmware-specific operations.
	/// </summary>
	private readonly IAbLog _log;
	/// <summary>
	/// Represents the firmware-specific implementation of the <see cref="IFirmwareStrategy"/> interface.
	/// This class handles operations and configurations specific to firmware version 7.50, encapsulating
	/// the domain logic relevant to its settings and behavior.
	/// </summary>
	/// <remarks>
	/// The class provides mechanisms to execute firmware-specific operations such as retrieving settings
	/// and processing responses. By implementing the <see cref="IFirmwareStrategy"/> interface, it
	/// supports modular integration within the application and adheres to a consistent design pattern for
	/// multi-firmware support.
	/// </remarks>
	public FirmwareStrategy_7_50(IAbLog log, StorageService storageService)
	{
		this._settings = CreateSettings(log, storageService);
		this._log = log;
	}

	/// <summary>
	/// Retrieves the list of settings associated with the FirmwareStrategy_7_50 instance.
	/// </summary>
	/// <returns>A list of settings implementing the ISetting interface.</returns>
	public List<ISetting> GetSettings()
	{
		// The same list instance is returned on every call, so changes made by a caller are
		// visible to all later callers.
		return this._settings;
	}

	public string? RetrieveLogResponse(ActiveFritzBoxService activeFritzBoxService)
	{
		return HttpFritzBoxConnector.GetCall(this._log, activeFritzBoxService.SessionId, activeFritzBoxService.IP, HttpDataCall.LogCall);
	}

	public bool IsValidLogResponse(string response)
	{
		return JsonHelper.IsValidJson(this._log, response);
	}

	public (List<ILogEntry>? LogEntries, bool? ExtendedWifiLogging) ProcessLogResponse(string response, IAbLog? logTypesLog)
	{
		// The result is dynamic, so member names below are resolved only at runtime and a mismatch
		// with LogResponse_7_50 fails there, not at compile time.
		dynamic? result = ResponseHelper.ProcessResponse(this._log, response, typeof(LogResponse_7_50));
		// A missing response, data block or entry list yields (null, false); callers cannot tell a
		// failed parse from a log with no entries except by the null list.
		if (result?.Data?.LogEntries == null)
			return (null, false);

		var logEntries = new List<ILogEntry>();
		foreach (var entry in result.Data.LogEntries)
		{
			// Unknown and unmapped IDs are only reported, never dropped, so every parsed entry
			// still reaches the caller; the two checks are exclusive, so each entry logs at most
			// once.
			if (!LogTypeHelper.IsKnownEventID(entry.ID))
			{
				// The type log is optional; when it is null the entry is kept without any report.
				logTypesLog?.Info($"Unknown log entry type detected: {entry.ID}: {entry.Content}");
			}
			else if (!LogTypeHelper.IsMappedEventID(entry.ID))
			{
				logTypesLog?.Info($"Unmapped, but known log entry type detected: {entry.ID}: {entry.Content}");
			}

			logEntries.Add(entry);
		}

		// The cast keeps a missing Wlan flag as null, unlike the early return above, which reports
		// false.
		return (logEntries, (bool?)result.Data.Wlan);
	}

	/// <summary>
	/// Creates and initializes the list of settings specific to firmware version 7.50.
	/// </summary>
	/// <param name="log">The logging instance to be used by the settings.</param>
	/// <param name="storageService">The storage service to provide data persistence.</param>
	/// <returns>A list of settings implementing the ISetting interface.</returns>
	private static List<ISetting> CreateSettings(IAbLog log, StorageService storageService)
	{
		var settings = new List<ISetting>
		{
			new WifiEncryptionSetting_7_50(log, storageService),
			new AccessViaMyFritzSetting_7_50(log, storageService)
		};
		// The two firmware-specific settings come first and the shared ones follow, so the list
		// order is fixed for the lifetime of this strategy.
		settings.AddRange(SettingHelper.CreateSettings(log, storageService));

		return settings;
	}
}
