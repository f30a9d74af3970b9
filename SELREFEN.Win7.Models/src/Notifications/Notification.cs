/*
 * Notification carries the content of one user-facing alert plus the location and severe weather
 * item it refers to, and NotificationCollection holds a batch of them. Created is stamped with
 * local time on construction. Two notifications for the same location key with the same Text count
 * as duplicates; notifications without a location equal only themselves, and GetHashCode follows
 * the same split.
 */
using System;
using System.Collections.Generic;
using SELREFEN.Win7.Models.Weather;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Notifications
{
    public class Notification
    {
        public Notification()
        {
            Created = DateTime.Now;
        }

        public string IconPath { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public int Severity { get; set; }
        public bool IsAlertMode { get; set; }
        public NotificationType Type { get; set; }
        public Location.Location Loc { get; set; }
        public SevereWeather Severe { get; set;}
        public DateTime Created { get; set; }
        public Action OnNotifyClicked { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;
            Notification item = obj as Notification;
            if (item == null)
                return false;
            // If either side lacks a location, only the same instance is equal, so two
            // location-free notifications with identical text stay distinct.
            if (item.Loc == null || Loc == null)
                return ReferenceEquals(this, item);
            return (item.Loc.Key == Loc.Key && item.Text == Text);
        }

        public override int GetHashCode()
        {
            if (Loc == null)
                return base.GetHashCode();
            // Adds the location's key-based hash to the text hash, counting null Text as 0, so
            // items Equals treats as duplicates hash alike.
            return Loc.GetHashCode() + (Text == null ? 0 : Text.GetHashCode());
        }
    }

    public class NotificationCollection : Collection<Notification>
    {
        public NotificationCollection()
        {
        }
        public NotificationCollection(IEnumerable<Notification> notify)
        {
            foreach (Notification n in notify)
            {
                Add(n);
            }
        }
    }

}
