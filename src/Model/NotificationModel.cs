/*
 * Notification entry whose level is derived from its type in the constructor. Type and level are
 * read-only afterwards, while the id, time, read flag and an optional payload are settable.
 * IsPersistentNotificationType is false only for RouterGuardStarted and Trial.
 */
using System;

using RouterGuard.Model.Enums;

namespace RouterGuard.Model
{
    public class NotificationModel
    {
        public NotificationLevel NotificationLevel { get; }

        public NotificationType NotificationType { get; }

        public bool IsPersistentNotificationType
        {
            get
            {
                return NotificationType != NotificationType.RouterGuardStarted &&
                       NotificationType != NotificationType.Trial;
            }
        }

        public bool IsCriticalLevel { get { return NotificationLevel == NotificationLevel.Critical; } }

        public Guid Guid { get; set; }

        public DateTime DateTime { get; set; }

        public bool IsRead { get; set; }

        public object? Value { get; set; }

        public NotificationModel(NotificationType notificationType)
        {
            NotificationType = notificationType;
            // Computed once here; NotificationType has no setter, so the level cannot drift from
            // it.
            NotificationLevel = GetNotificationLevel(NotificationType);
        }

        /// <summary>
        /// Only the type listed is Critical; any new type defaults to Misc.
        /// </summary>
        private NotificationLevel GetNotificationLevel(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.NewDeviceDetected:
                    return NotificationLevel.Critical;

                default:
                    return NotificationLevel.Misc;
            }
        }
    }
}
