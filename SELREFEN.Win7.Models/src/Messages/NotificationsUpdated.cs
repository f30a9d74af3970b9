/*
 * Message carrying the current collection of notifications.
 */
using SELREFEN.Win7.Models.Notifications;

namespace SELREFEN.Win7.Models.Messages
{
    public class NotificationsUpdated : MessageBase
    {
        public NotificationCollection NotifyItems { get; set; }
    }
}
