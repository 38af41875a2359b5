/*
 * Device-specific state persisted as JSON through StorageEndpoint: ignored settings, notifications
 * and devices, saved notifications, IP histories and log-check times. The constructor creates
 * empty lists for the ignored and notification collections, so a fresh instance returned by
 * StorageEndpoint.Read has them ready.
 */
using System;
using System.Collections.Generic;

namespace RouterGuard.Model.Storage
{
    public class Storage
    {
        public bool ShowExtendedWifiLoggingDisabledWarning { get; set; } = true;

        public Storage()
        {
            IgnoredSettings = new List<string>();
            IgnoredNotifications = new List<string>();
            IgnoredDevices = new List<NetworkDevice>();
            NotificationModels = new List<NotificationModel>();
        }

        public List<string> IgnoredSettings { get; set; }

        public List<string> IgnoredNotifications { get; set; }

        public List<NetworkDevice> IgnoredDevices { get; set; }

        public List<NotificationModel> NotificationModels { get; set; }

        public List<IPHistory> IPHistories { get; set; }

        public DateTime LastLogCheck { get; set; }

        public DateTime? LastLogEntrySeen { get; set; }
    }
}
