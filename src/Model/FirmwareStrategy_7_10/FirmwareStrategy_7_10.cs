/*
 * Implements the firmware strategy for this log format. The settings list is built once in the
 * constructor and returned as the same instance on every call. The log is fetched over HTTP with
 * the active box's session id and IP, checked as JSON, then deserialized into LogResponse_7_10 and
 * turned into one LogEntryModel_7_10 per raw row, returned with the wlan flag.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.HTTP;
using RouterGuard.Services;
using System.Collections.Generic;

namespace RouterGuard.Model.FirmwareStrategy_7_10
{
	public class FirmwareStrategy_7_10 : IFirmwareStrategy
	{
		private readonly List<ISetting> _settings;
		private readonly IAbLog _log;

		public FirmwareStrategy_7_10(IAbLog log, StorageService storageService)
		{
			this._settings = this.CreateSettings(log, storageService);
			this._log = log;
		}

		public List<ISetting> GetSettings()
		{
			return this._settings;
		}

		public string RetrieveLogResponse(ActiveFritzBoxService activeFritzBoxService)
		{
			return HttpFritzBoxConnector.GetCall(this._log, activeFritzBoxService.SessionId, activeFritzBoxService.IP, HttpDataCall.LogCall);
		}

		public bool IsValidLogResponse(string response)
		{
			return JsonHelper.IsValidJson(this._log, response);
		}

		public (List<ILogEntry>?, bool?) ProcessLogResponse(string response, IAbLog logTypesLog)
		{
			dynamic? data = ResponseHelper.ProcessResponse(this._log, response, typeof(LogResponse_7_10));

			// A failed deserialization, a missing data object and a missing log array all end
			// here, with no list and a false wlan flag.
			if (data?.Data?.LogEntries == null)
			{
				return (null, false);
			}

			List<ILogEntry> resultLogEntries = [];

            foreach (var logEntry in data.Data.LogEntries)
            {
                // A row without exactly six fields throws InvalidCastException, which ends the
                // whole call rather than skipping the row.
                LogEntryModel_7_10 logEntryModel = new(logEntry);
                if (!LogTypeHelper.IsKnownEventID((int)logEntryModel.LogType))
                {
					// Indexes 3 and 2 are the raw event id and message text, the same fields
					// LogEntryModel_7_10 reads; the entry is still kept below.
					logTypesLog?.Info($"Unknown log entry type detected: {logEntry[3]}: {logEntry[2]}");
                }
                else
				if (!LogTypeHelper.IsMappedEventID((int)logEntryModel.LogType))
                {
					logTypesLog?.Info($"Unmapped, but known log entry type detected: {logEntry[3]}: {logEntry[2]}");
                }

                resultLogEntries.Add(logEntryModel);
            }

            return (resultLogEntries, data?.Data?.Wlan);
		}

		private List<ISetting> CreateSettings(IAbLog log, StorageService storageService)
		{
			// The two settings specific to this firmware come first, followed by the shared ones
			// from SettingHelper.
			List<ISetting> result =
			[
				new WifiEncryptionSetting_7_10(log, storageService),
				new AccessViaMyFritzSetting_7_10(log, storageService),
			];

			result.AddRange(SettingHelper.CreateSettings(log, storageService));

			return result;
		}
	}
}
