/*
 * Carries the NotificationModel that was shown; it is read-only once built.
 */
namespace RouterGuard.Model.Messages
{
    public class NotificationShown
    {
        public NotificationModel NotificationModel { get; }

        public NotificationShown(NotificationModel notificationModel)
        {
            this.NotificationModel = notificationModel;
        }
    }
}
