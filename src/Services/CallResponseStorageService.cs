using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using RouterGuard.Model.Storage;

namespace RouterGuard.Services
{
    /// <summary>
    /// Service for storing and managing FritzBox responses for different data call types.
    /// Maintains a history of responses up to 10 per endpoint.
    /// </summary>
    public class CallResponseStorageService : IStartable
    {
        private readonly Dictionary<DataCallType, StorageEndpoint<List<Tuple<DateTime, object>>>> _storageEndpoints;
        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly AppInformation _appInformation;
        private bool _allowStorage;

        public CallResponseStorageService(
            IAbLog log,
            IMessageHub messageHub,
            AppInformation appInformation)
        {
            _log = log;
            _messageHub = messageHub;
            _appInformation = appInformation;

            _storageEndpoints = new Dictionary<DataCallType, StorageEndpoint<List<Tuple<DateTime, object>>>>();

            // One endpoint per enum value, each backed by a file named after the value with the
            // ".response" suffix in the local app-data folder.
            foreach (DataCallType enumValue in Enum.GetValues(typeof(DataCallType)))
            {
                _storageEndpoints.Add(enumValue,
                    new StorageEndpoint<List<Tuple<DateTime, object>>>(
                        _log,
                        ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation),
                        enumValue + ".response"));
            }
        }

        /// <summary>
        /// Saves a response for the specified data call type.
        /// Maintains a history of up to 10 responses per endpoint.
        /// </summary>
        /// <param name="dataCallType">The type of data call</param>
        /// <param name="response">The response to save</param>
        /// <returns>The result of the write; null if no endpoint exists; false if storage disabled</returns>
        public bool? SaveResponse(DataCallType dataCallType, object response)
        {
            // Responses are kept only between a refresh start and the next disconnect.
            if (!_allowStorage)
            {
                return false;
            }

            // The old entries are pushed again, oldest first, so that the new one goes on top and
            // an eleventh entry pushes out the oldest, keeping at most 10 per call type.
            var list = new LimitedSizeStack<Tuple<DateTime, object>>(10);

            var oldValues = _storageEndpoints[dataCallType].Read();
            foreach (var oldValue in Enumerable.Reverse(oldValues))
            {
                list.Push(oldValue);
            }

            // UtcNow keeps stored timestamps comparable across time-zone and daylight-saving
            // changes.
            var valueToSave = new Tuple<DateTime, object>(DateTime.UtcNow, response);
            list.Push(valueToSave);

            // Every value of DataCallType is registered in the constructor, so this lookup always
            // finds an endpoint and a null result comes only from Write itself.
            return _storageEndpoints[dataCallType]?.Write(list.ToList());
        }

        /// <summary>
        /// Starts the service and subscribes to refresh and disconnect messages.
        /// </summary>
        public void Start()
        {
            _log?.Debug("CallResponseStorageService started");

            SubscribeToMessages();
        }

        /// <summary>
        /// Subscribes to messages for starting data refresh and connection termination.
        /// </summary>
        private void SubscribeToMessages()
        {
            _messageHub.Subscribe<StartRefreshingFritzBoxData>(StartRefreshingFritzBoxData);
            _messageHub.Subscribe<Disconnect>(Disconnect);
        }

        /// <summary>
        /// Enables response storage when data refresh starts.
        /// </summary>
        /// <param name="obj">The start refresh message</param>
        private void StartRefreshingFritzBoxData(StartRefreshingFritzBoxData obj)
        {
            _allowStorage = true;
        }

        /// <summary>
        /// Disables storage and deletes response files on disconnect.
        /// </summary>
        /// <param name="obj">The disconnect message</param>
        private void Disconnect(Disconnect obj)
        {
            // Storage is turned off before deleting so a save arriving now returns false instead
            // of writing a new file.
            _allowStorage = false;

            _log?.Info($"Deleting call response files");

            // This matches every "*.response" file in the folder, so files whose endpoint is not
            // in the dictionary are deleted too.
            var existingFiles = Directory.GetFiles(
                ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation),
                "*.response");

            foreach (var file in existingFiles)
            {
                // A file that cannot be deleted is logged and skipped so the remaining files are
                // still removed.
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    _log?.Error($"Error while deleting call response file {file}", ex);
                }
            }
        }
    }
}
