// Stand-in for the AbLog library: a logger that appends lines to a text file.
using System;
using System.IO;
using AbCommons.Models;
using AbLog.Commons.Enumerations;
using AbLog.Commons.Interfaces;

namespace AbLog.Commons.Interfaces
{
    public interface IAbLog
    {
        void Debug(string message);

        void Debug(string message, Exception exception);

        void Info(string message);

        void Info(string message, Exception exception);

        void Warn(string message);

        void Warn(string message, Exception exception);

        void Error(string message);

        void Error(string message, Exception exception);

        void Error(Exception exception);
    }
}

namespace AbLog.Commons.Enumerations
{
    public enum AbLogLevel
    {
        All,
        Debug,
        Info,
        Warn,
        Error
    }
}

namespace AbLog.Commons
{
    internal static class Placeholder
    {
    }
}

namespace AbLog
{
    public class Log : IAbLog
    {
        private readonly object _lock = new object();
        private readonly AbLogLevel _level;
        private readonly string _filePath;
        private readonly string _loggerName;

        /// <summary>
        /// The size, backup and output options are accepted for compatibility; the file simply grows.
        /// </summary>
        public Log(AppInformation appInformation, string version, AbLogLevel level, string filePath, int maxFileSizeMb,
            int maxBackupFiles, int flushInterval, string loggerName, bool consoleOutput, bool debugOutput)
        {
            _level = level;
            _filePath = filePath;
            _loggerName = loggerName;
        }

        public void Debug(string message) => Write(AbLogLevel.Debug, message, null);

        public void Debug(string message, Exception exception) => Write(AbLogLevel.Debug, message, exception);

        public void Info(string message) => Write(AbLogLevel.Info, message, null);

        public void Info(string message, Exception exception) => Write(AbLogLevel.Info, message, exception);

        public void Warn(string message) => Write(AbLogLevel.Warn, message, null);

        public void Warn(string message, Exception exception) => Write(AbLogLevel.Warn, message, exception);

        public void Error(string message) => Write(AbLogLevel.Error, message, null);

        public void Error(string message, Exception exception) => Write(AbLogLevel.Error, message, exception);

        public void Error(Exception exception) => Write(AbLogLevel.Error, exception?.Message, exception);

        private void Write(AbLogLevel level, string message, Exception exception)
        {
            if (level < _level)
            {
                return;
            }

            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level.ToString().ToUpperInvariant(),-5} {_loggerName} - {message}{Environment.NewLine}";
            if (exception != null)
            {
                line += exception + Environment.NewLine;
            }

            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath)));
                    File.AppendAllText(_filePath, line);
                }
                catch (IOException)
                {
                    // A log line that cannot be written is dropped; logging never breaks the caller.
                }
            }
        }
    }
}
