using AbLog.Commons.Interfaces;
using RouterGuard.Services;
using System.Collections.Generic;

namespace RouterGuard.Interfaces
{
    /// <summary>
    /// Firmware-family specific access to the router: how the event log is fetched and parsed,
    /// and which settings are checked.
    /// </summary>
    public interface IFirmwareStrategy
    {
        List<ISetting> GetSettings();
        string? RetrieveLogResponse(ActiveFritzBoxService activeFritzBoxService);
        bool IsValidLogResponse(string response);
        (List<ILogEntry>? LogEntries, bool? ExtendedWifiLogging) ProcessLogResponse(string response, IAbLog? logTypesLog);

        /// <summary>
        /// Only firmware that can report the extended Wi-Fi logging flag separately answers; the
        /// others return null.
        /// </summary>
        bool? RetrieveExtendedWifiLogging(ActiveFritzBoxService activeFritzBoxService) => null;
    }
}
