using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using RouterGuard.Interfaces;
using RouterGuard.Model.Enums;
using System;
using System.Windows;
using System.Windows.Input;

namespace RouterGuard.ViewModel.ViewModels
{
    /// <summary>
    /// View model class for a log entry.
    /// </summary>
    public class LogEntryViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for log type translations.
        /// </summary>
        private const string _translationPrefix = "RouterGuard.LogType.";

        /// <summary>
        /// Postfix for log type translations.
        /// </summary>
        private const string _translationPostfix = ".Name";

        /// <summary>
        /// The log entry interface instance.
        /// </summary>
        private readonly ILogEntry _logEntry;

        /// <summary>
        /// Gets the log entry interface.
        /// </summary>
        public ILogEntry LogEntry
        {
            get
            {
                return _logEntry;
            }
        }

        /// <summary>
        /// Gets the date and time of the log entry.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                return _logEntry.DateTime;
            }
        }

        /// <summary>
        /// Gets the content of the log entry.
        /// </summary>
        public string Content
        {
            get
            {
                return _logEntry.Content;
            }
        }

        /// <summary>
        /// Gets the log type of the log entry.
        /// </summary>
        public LogType LogType
        {
            get
            {
                return _logEntry.LogType;
            }
        }

        /// <summary>
        /// Gets the link associated with the log entry.
        /// </summary>
        public string Link
        {
            get
            {
                return _logEntry.Link;
            }
        }

        /// <summary>
        /// Gets the IP address associated with the log entry.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return _logEntry.IPAddress;
            }
        }

        /// <summary>
        /// Gets the MAC address associated with the log entry.
        /// </summary>
        public string MacAddress
        {
            get
            {
                return _logEntry.MacAddress;
            }
        }

        /// <summary>
        /// Gets the localized string representation of the log type.
        /// </summary>
        public string LogTypeString
        {
            get
            {
                // The key is prefix, enum name and postfix. For a LogType member named X the key
                // is "RouterGuard.LogType.X.Name".
                return AbstractApplication.Language.GetTranslation(_translationPrefix + Enum.GetName(typeof(LogType), LogType) + _translationPostfix);
            }
        }

        /// <summary>
        /// Gets or sets the command to copy the log entry to the clipboard.
        /// </summary>
        public ICommand CopyToClipboardCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogEntryViewModel"/> class.
        /// </summary>
        /// <param name="logEntry">The log entry interface instance.</param>
        public LogEntryViewModel(ILogEntry logEntry)
        {
            _logEntry = logEntry;
            CopyToClipboardCommand = new RelayCommand(CopyToClipboard);
        }

        /// <summary>
        /// Returns a string representation of the log entry view model.
        /// </summary>
        /// <returns>A string containing the log type and content.</returns>
        public override string ToString()
        {
            return $"{nameof(LogEntryViewModel)}: {LogType} - {Content}";
        }

        /// <summary>
        /// Copies the log entry to the clipboard.
        /// </summary>
        /// <param name="obj">The command parameter.</param>
        private void CopyToClipboard(object obj)
        {
            // The clipboard can be held by another process. A failure is logged and not rethrown,
            // so the command never raises an exception to the view.
            try
            {
                // Only the content text is copied, without date, type or addresses.
                Clipboard.SetDataObject(Content);
            }
            catch (Exception e)
            {
                AbstractApplication.Log?.Error("Error while copying log entry to clipboard", e);
            }
        }
    }
}
