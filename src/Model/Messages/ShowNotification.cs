/*
 * Carries a NotificationType and an optional untyped Value that defaults to null. Its receiver
 * must cast Value itself.
 */
using RouterGuard.Model.Enums;

namespace RouterGuard.Model.Messages
{
    public class ShowNotification
    {
        public NotificationType NotificationType { get; }
        public object Value { get; }

        public ShowNotification(NotificationType notificationType, object value = null)
        {
            NotificationType = notificationType;
            this.Value = value;
        }
    }
}
