/*
 * Carries the NotificationModel that was read; it is read-only once built.
 */
namespace RouterGuard.Model.Messages
{
    public class NotificationRead
    {
        public NotificationModel NotificationModel { get; }

        public NotificationRead(NotificationModel notificationModel)
        {
            this.NotificationModel = notificationModel;
        }
    }
}
