/*
 * Maps notification types to navigation messages on an IMessageHub and builds the notification
 * list. CanPublishMessagesForNotificationType and PublishMessagesForNotificationType cover the
 * same five types, so a caller can check first and then publish. Adding a handled type means
 * adding it to both switches.
 */
using Easy.MessageHub;
using RouterGuard.Model;
using RouterGuard.Model.Enums;
using RouterGuard.Model.Messages;
using System.Collections.Generic;

namespace RouterGuard.Helper
{
    public static class NotificationHelper
    {
        /// <summary>
        /// Returns true for exactly the types that PublishMessagesForNotificationType acts on. Any
        /// other value, including types added to the enum later, yields false.
        /// </summary>
        public static bool CanPublishMessagesForNotificationType(NotificationType notificationType)
        {
            switch (notificationType)
            {
                case NotificationType.FailedLogin:
                case NotificationType.SuccessfulLogin:
                case NotificationType.NewDeviceDetected:
                case NotificationType.FirmwareUpdateAvailable:
                case NotificationType.NewScamNumbersAdded:
                    return true;
                default:
                    return false;
            }
        }

        public static void PublishMessagesForNotificationType(IMessageHub messageHub, NotificationType notificationType)
        {
            switch (notificationType)
            {
                // The three log-related types publish the same two messages. The view switch to
                // the log overview in the main container is sent first, then the preset filter
                // matching the type.
                case NotificationType.FailedLogin:
                    messageHub.Publish(new SwitchView(ViewNames.LogOverviewView, ViewContainer.MainView));
                    messageHub.Publish(new SetPresetFilter(LogPresetFilterType.FailedExternalLogins));
                    break;

                case NotificationType.SuccessfulLogin:
                    messageHub.Publish(new SwitchView(ViewNames.LogOverviewView, ViewContainer.MainView));
                    messageHub.Publish(new SetPresetFilter(LogPresetFilterType.SuccessfulExternalLogins));
                    break;

                case NotificationType.NewDeviceDetected:
                    messageHub.Publish(new SwitchView(ViewNames.LogOverviewView, ViewContainer.MainView));
                    messageHub.Publish(new SetPresetFilter(LogPresetFilterType.NewDeviceDetected));
                    break;

                case NotificationType.FirmwareUpdateAvailable:
                    // No view switch is sent here; the FAQ entry message carries the target
                    // container itself.
                    messageHub.Publish(new ShowFaqEntry(FaqType.NewFirmwareAvailable, ViewContainer.MainView));
                    break;

                case NotificationType.NewScamNumbersAdded:
                    // Only a view switch is sent, with no preset filter, unlike the log cases.
                    messageHub.Publish(new SwitchView(ViewNames.CallBarringOverviewView, ViewContainer.MainView));
                    break;

                // Unhandled types publish nothing, which matches the false result of the check
                // method.
                default:
                    break;
            }
        }

        public static List<NotificationModel> GetNotificationModels()
        {
            var list = new List<NotificationModel>();
            // Enum.GetValues returns values ordered by their underlying number, so the list holds
            // one model per enum member in that order. A new list is built on every call.
            foreach (NotificationType notificationType in System.Enum.GetValues(typeof(NotificationType)))
            {
                list.Add(new NotificationModel(notificationType));
            }
            return list;
        }
    }
}
