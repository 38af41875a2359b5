/*
 * Picks the firmware strategy implementation from a numeric firmware version, testing thresholds
 * from highest to lowest so that the first match wins.
 */
using AbLog.Commons.Interfaces;
using RouterGuard.Interfaces;
using RouterGuard.Model.FirmwareStrategy_7_10;
using RouterGuard.Model.FirmwareStrategy_7_50;
using RouterGuard.Model.FirmwareStrategy_8_00;
using RouterGuard.Services;

namespace RouterGuard.Helper
{
    internal static class FirmwareStrategyFactory
    {
        /// <summary>
        /// From 8.02 upward the result is FirmwareStrategy_8_00, the only one given the credential
        /// storage service. From 7.39 up to below 8.02 it is FirmwareStrategy_7_50, so 8.01 lands
        /// there. Anything lower, or a null version, gets FirmwareStrategy_7_10.
        /// </summary>
        public static IFirmwareStrategy GetFirmwareStrategy(double? firmwareVersion, IAbLog log, StorageService storageService, ICredentialStorageService credentialStorageService)
        {
            if (firmwareVersion != null && firmwareVersion >= 8.02)
            {
                return new FirmwareStrategy_8_00(log, storageService, credentialStorageService);
            }

            if (firmwareVersion != null && firmwareVersion >= 7.39)
            {
                return new FirmwareStrategy_7_50(log, storageService);
            }

            return new FirmwareStrategy_7_10(log, storageService);
        }
    }
}
