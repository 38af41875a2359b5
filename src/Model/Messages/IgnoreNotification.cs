/*
 * Carries a NotificationType and whether that type should be ignored or no longer ignored.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class IgnoreNotification
    {
        public NotificationType NotificationType { get; }
        public bool Ignore { get; }

        public IgnoreNotification(NotificationType notificationType, bool ignore)
        {
            NotificationType = notificationType;
            this.Ignore = ignore;
        }
    }

}
