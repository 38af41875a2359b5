/*
 * Holds the application's user preferences as properties with defaults, persisted through the
 * BaseSettings base class. Load reads an instance from a file, and the parameterless constructor
 * lets a deserializer build one.
 */
using System;

using RouterGuard.Model.Enums;

using AbCommons.Models;

namespace RouterGuard.Model
{
    public class AppSettings : BaseSettings
    {
        public double PollingInterval { get; set; } = Constants.DefaultPollingInterval;

        public bool StartWithWindows { get; set; } = true;

        [Obsolete("Please use device-based property provided by StorageService")]
        public DateTime LastLogEntrySeen { get; set; }

        public ColorScheme ColorScheme { get; set; } = ColorScheme.Dark;

        public bool ShowAdvertisements { get; set; } = true;

        /// <summary>
        /// Null until a device has been chosen; it stores only the device's name, address text and
        /// UDN.
        /// </summary>
        public FritzBoxConnection? ConnectedDevice { get; set; }

        /// <summary>
        /// Defaults to the moment of construction in UTC. BaseNotificationService overwrites it
        /// with UtcNow each time a notification is shown, then saves the settings.
        /// </summary>
        public DateTime LastNotificationShown { get; set; } = DateTime.UtcNow;

        public bool ShowBibleAdvertisement { get; set; }

        public DateTime LastTrialScreenShownDate { get; internal set; }

        public int TryToConnectDurationMin { get; set; } = Constants.DefaultTryToConnectDurationMin;

        public bool ScamNumberServiceActive { get; set; }

        /// <summary>
        /// Where the scam number list is fetched from.
        /// </summary>
        public string ScamNumberEndpoint { get; set; } = Constants.ScamNumberEndpoint;

        public AppSettings(string path) : base(path)
        {

        }

        public AppSettings()
        {
        }

        /// <summary>
        /// Loads AppSettings from specified file
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns><see cref="AppSettings"/></returns>
        public static AppSettings Load(string filePath)
        {
            // Delegates to the generic loader in BaseSettings, naming AppSettings as the type to
            // create.
            return Load<AppSettings>(filePath);
        }
    }
}
