/*
 * Reads and writes one JSON file of type T inside a given folder. Read does not throw: a missing
 * file, a null result or a caught error all yield a new T, with errors logged. Write returns false
 * instead of throwing and creates the folder first when it is missing.
 */
using System;
using System.IO;

using AbCommons.Helper;

using AbLog.Commons.Interfaces;

namespace RouterGuard.Model.Storage
{
    /// <summary>
    /// The new() constraint lets Read fall back to a default instance.
    /// </summary>
    public class StorageEndpoint<T> where T : new()
    {
        private readonly IAbLog? _log;
        private readonly string _sourceFolder;
        private readonly string _storageFullFilePath;

        public StorageEndpoint(IAbLog? log, string sourceFolder, string fileName)
        {
            // Only the folder is checked; fileName goes to Path.Combine as is, and Path.Combine
            // throws on null.
            if (string.IsNullOrEmpty(sourceFolder))
            {
                throw new ArgumentException("Source folder must not be empty", nameof(sourceFolder));
            }

            _log = log;
            _sourceFolder = sourceFolder;
            _storageFullFilePath = Path.Combine(_sourceFolder, fileName);
        }

        public T Read()
        {
            try
            {
                if (!File.Exists(_storageFullFilePath))
                {
                    return new T();
                }

                if (!Directory.Exists(_sourceFolder))
                {
                    Directory.CreateDirectory(_sourceFolder);
                }

                var storage = SerializationHelper.JsonDeserializeFromFile<T>(_storageFullFilePath);

                // A file that deserializes to null yields a fresh default instance.
                return storage ?? new T();
            }
            catch (Exception? ex)
            {
                _log?.Error("Error reading storage", ex);

                return new T();
            }
        }

        public bool Write(T data)
        {
            try
            {
                // Null data is logged and reported as false without touching the file.
                if (data == null)
                {
                    _log?.Error("Data must not be null");
                    return false;
                }

                if (!Directory.Exists(_sourceFolder))
                {
                    Directory.CreateDirectory(_sourceFolder);
                }

                // The folder is created first because writing into a directory that does not exist
                // would fail.
                SerializationHelper.JsonSerializeToFile(data, _storageFullFilePath);

                return true;
            }
            catch (Exception? ex)
            {
                _log?.Error($"Error writing storage", ex);

                return false;
            }
        }
    }
}
