/*
 * Message with a notification to show and an action to run when it closes.
 */
using System;
using SELREFEN.Win7.Models.Notifications;

namespace SELREFEN.Win7.Models.Messages
{
    public class ShowNotificationWindow : MessageBase
    {
        public Notification NotifyInfo { get; set; }
        public Action NotifyClosed { get; set; }
    }
}
