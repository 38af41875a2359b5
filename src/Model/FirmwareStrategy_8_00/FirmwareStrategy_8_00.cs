/*
 * Implements IFirmwareStrategy for 8.00 firmware. It keeps one settings list and reads the wlan
 * logging flag through the session-based log data call. It fetches the device log by asking
 * DeviceInfoClient for the log path with stored credentials, then downloading that path over HTTP.
 * The body is XML: IsValidLogResponse tests it against LogResponse_8_00, and ProcessLogResponse
 * turns its Event elements into ILogEntry items. ProcessLogResponse catches nothing, so a body
 * should pass IsValidLogResponse first.
 */
using AbCommons.Helper;
using AbLog.Commons.Interfaces;
using RouterGuard.Helper;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using RouterGuard.Model.HTTP;
using RouterGuard.Model.Settings;
using RouterGuard.Services;
using PS.FritzBox.API;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using RouterGuard.Model.FirmwareStrategy_7_50;

namespace RouterGuard.Model.FirmwareStrategy_8_00
{
    public class FirmwareStrategy_8_00 : IFirmwareStrategy
    {
        /// <summary>
        /// This list is built once in the constructor. GetSettings hands out this same instance, so
        /// a change made by one caller is seen by every later caller.
        /// </summary>
        private readonly List<ISetting> _settings;
        private readonly IAbLog _log;
        private readonly ICredentialStorageService _credentialStorageService;

        public FirmwareStrategy_8_00(IAbLog log, StorageService storageService, ICredentialStorageService credentialStorageService)
        {
            _settings = CreateSettings(log, storageService);
            _log = log;
            _credentialStorageService = credentialStorageService;
        }

        public List<ISetting> GetSettings()
        {
            return _settings;
        }

        public bool? RetrieveExtendedWifiLogging(ActiveFritzBoxService activeFritzBoxService)
        {
            string response = HttpFritzBoxConnector.GetCall(_log, activeFritzBoxService.SessionId, activeFritzBoxService.IP, HttpDataCall.LogCall);
            // A null result or missing Data yields null through the null-conditional chain, so
            // null means the flag is unknown rather than false.
            dynamic result = ResponseHelper.ProcessResponse(_log, response, typeof(ExtendedWifiLoggingResponse_8_00));
            return result?.Data?.Wlan;
        }

        public string RetrieveLogResponse(ActiveFritzBoxService activeFritzBoxService)
        {
            // Credentials are looked up by the box's UDN. They are used only to let
            // DeviceInfoClient report the log path.
            _credentialStorageService.RestoreCredentials(activeFritzBoxService.UDN, out var username, out var password);
            try
            {
                DeviceInfoClient client = new DeviceInfoClient(activeFritzBoxService.Location.ToString(), Constants.DefaultTimeout, username, password);
                // Result blocks until the call ends. A faulted task surfaces as an
                // AggregateException, which the outer catch below logs.
                var logPath = client.GetDeviceLogPathAsync().Result;

                // A missing reply or a missing path both end here with null, and nothing is
                // downloaded.
                if (logPath?.NewDeviceLogPath == null)
                {
                    _log?.Error($"Error while calling {DataCallType.Log}. No url provided.");
                    return null;
                }

                try
                {
                    using var clienthandler = new HttpClientHandler();
                    //Equivalent to setting ServicePointManager.ServerCertificateValidationCallback = delegate { return true; } on WebClient:
                    clienthandler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;

                    using var httpClient = new HttpClient(clienthandler);
                    // The URL keeps only the scheme, host and port of Location and appends the
                    // reported log path, so any path inside Location itself is dropped.
                    var uriBuilder = new UriBuilder
                    {
                        Scheme = activeFritzBoxService.Location.Scheme,
                        Host = activeFritzBoxService.Location.Host,
                        Port = activeFritzBoxService.Location.Port
                    };

                    var resultMessage = httpClient.GetAsync(uriBuilder + logPath.NewDeviceLogPath).Result;

                    // A non-success status is not logged; control falls through to the final null.
                    if (resultMessage.IsSuccessStatusCode)
                    {
                        return resultMessage.Content.ReadAsStringAsync().Result;
                    }
                }
                catch (Exception e)
                {
                    // Errors from the download itself are logged here. The outer catches see only
                    // errors raised while building the client or looking up the path.
                    _log?.Error("Error while retrieving device log", e);
                }
            }
            catch (HttpRequestException e)
            {
                _log?.Error("Error while retrieving device log client information #1", e);
                return null;
            }
            catch (AggregateException ae)
            {
                if (ae?.InnerExceptions != null)
                {
                    // Each inner exception from the blocking call is logged on its own before
                    // control reaches the final null.
                    foreach (var innerException in ae.InnerExceptions)
                    {
                        _log?.Error("Error while retrieving device log client information #2", innerException);
                    }
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while retrieving device log client information #3", e);
            }

            // Every path except a successful download returns null. HttpRequestException returns
            // here early.
            return null;
        }

        public bool IsValidLogResponse(string response)
        {
            try
            {
                // The parsed model is discarded; this call only tests the body, and
                // ProcessLogResponse parses it again.
                SerializationHelper.XmlDeserializeFromString<LogResponse_8_00>(response);
                return true;
            }
            catch (Exception e)
            {
                //Sometimes the log is actually not xml, which is why we need this check before deserializing it
                _log?.Debug("Error while checking for valid XML", e);
                return false;
            }
        }

        public (List<ILogEntry>, bool?) ProcessLogResponse(string response, IAbLog logTypesLog)
        {
            // Exceptions from the deserializer are not caught here.
            var responseModel = SerializationHelper.XmlDeserializeFromString<LogResponse_8_00>(response);

            // A model without Event elements gives (null, null), not an empty list.
            if (responseModel?.Logs == null)
            {
                return (null, null);
            }

            List<ILogEntry> log = new List<ILogEntry>();
            foreach (var entry in responseModel.Logs)
            {
                // DateTime, LogType and the addresses are filled from the raw strings before the
                // ID checks read the entry.
                entry.OnDeserialized();

                // Unknown and unmapped IDs are only reported to logTypesLog; every entry is still
                // added to the result.
                if (!LogTypeHelper.IsKnownEventID(entry.ID))
                {
                    logTypesLog?.Info("Unknown log entry type detected: " + entry.ID + ": " + entry.Content);
                }
                else if (!LogTypeHelper.IsMappedEventID(entry.ID))
                {
                    logTypesLog?.Info("Unmapped, but known log entry type detected: " + entry.ID + ": " + entry.Content);
                }

                log.Add(entry);
            }

            // The second item is always null here; the wlan flag is read separately by
            // RetrieveExtendedWifiLogging.
            return (log, null);
        }

        private static List<ISetting> CreateSettings(IAbLog log, StorageService storageService)
        {
            // The two 7.50 setting types are reused for this firmware and placed before the shared
            // settings from SettingHelper.
            var settings = new List<ISetting>
            {
                new WifiEncryptionSetting_7_50(log, storageService),
                new AccessViaMyFritzSetting_7_50(log, storageService)
            };
            settings.AddRange(SettingHelper.CreateSettings(log, storageService));
            return settings;
        }
    }
}
