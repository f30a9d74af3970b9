/*
 * Keeps the alert banner in step with the notification service. Load runs Update once and then
 * subscribes, so any notifications change or switch of viewed place runs Update again; UnLoad
 * drops both subscriptions. Update filters the service's items to Severe and NonSevere alerts
 * whose location key matches the viewed place. From that one filter it derives the banner's
 * visibility, colour, top alert, sorted list and title, and GetIconColor turns the lowest severity
 * found into a brush.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Notifications;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Notifications
{
    /// <summary>
    /// Banner state for severe alerts (Severe and NonSevere) at the viewed place. Rain messages are
    /// not counted here; the conditions panel shows them.
    /// </summary>
    public class NotificationsViewModel : BaseViewModel
    {
        #region Private Members

        /// <summary>
        /// Update replaces this with a new collection ordered by ascending Severity rather than
        /// editing it in place.
        /// </summary>
        private NotificationCollection alerts;
        private SolidColorBrush bkgColor;
        private int count;
        private Visibility isAlertVisible;
        private string title;
        /// <summary>
        /// Alert with the lowest Severity at the viewed place; among ties it is the first in the
        /// service's order, because OrderBy keeps equal keys in their input order.
        /// </summary>
        private Notification topSevere;

        #endregion

        #region Public Properties
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        public Notification TopSevere
        {
            get { return topSevere; }
            set
            {
                topSevere = value;
                RaisePropertyChanged("TopSevere");
            }
        }

        public Visibility IsAlertVisible
        {
            get { return isAlertVisible; }
            set { isAlertVisible = value; RaisePropertyChanged("IsAlertVisible"); }
        }

        public NotificationCollection Alerts
        {
            get { return alerts; }
            set { alerts = value; RaisePropertyChanged("Alerts"); }
        }

        public int Count
        {
            get { return count; }
            set
            {
                count = value;
                RaisePropertyChanged("Count");
            }
        }

        public SolidColorBrush BkgColor
        {
            get { return bkgColor; }
            set { bkgColor = value; RaisePropertyChanged("BkgColor"); }
        }
        #endregion

        #region BaseViewModel Overrides
        /// <summary>
        /// Update runs before the registrations, so the banner is filled on load even if no message
        /// arrives afterwards.
        /// </summary>
        public override void Load()
        {
            base.Load();

            //Add the messenger registrations
            Update();
            Messenger.Register<NotificationsUpdated>(OnNotificationsUpdated);
            Messenger.Register<ViewLocationUpdated>(OnViewLocationUpdated);
        }

        public override void UnLoad()
        {
            base.UnLoad();

            // Removes the same two method groups that Load registered.
            Messenger.UnRegister<NotificationsUpdated>(OnNotificationsUpdated);
            Messenger.UnRegister<ViewLocationUpdated>(OnViewLocationUpdated);
        }
        #endregion

        private void OnViewLocationUpdated(ViewLocationUpdated msg)
        {
            Update();
        }

        /// <summary>
        /// Recomputes every banner property from scratch. The same filter (Severe or NonSevere, at
        /// the viewed place's key) is applied separately for the count, the minimum severity, the
        /// top alert, the list and the single-alert test.
        /// </summary>
        private void Update()
        {
            //Get the count for all notifications that arent rain
            Count = AppServices.Notifications.NotificationItems
                        .Count(o => (o.Type == NotificationType.Severe ||
                                     o.Type == NotificationType.NonSevere) &&
                                     o.Loc.Key == AppServices.Locations.CurrentViewLocation.Key);
            // Collapsed when nothing matches, so values left by an earlier call stay hidden.
            IsAlertVisible = Count > 0 ? Visibility.Visible : Visibility.Collapsed;

            // Returning here leaves BkgColor, TopSevere, Alerts and Title as the last call with
            // alerts set them.
            if (Count == 0)
                return;

            // A lower Severity is more severe. Alerts of severity 3 and 1 give topSeverity 1 and a
            // crimson banner. Min would throw on an empty sequence, but the Count check above
            // rules that out.
            int topSeverity = AppServices.Notifications.NotificationItems.Where(o => (o.Type == NotificationType.Severe ||
                                                                                  o.Type == NotificationType.NonSevere) &&
                                                                                  o.Loc.Key == AppServices.Locations.CurrentViewLocation.Key)
                                                                                  .Min(o => o.Severity);

            // Example: severities 2 and 3 give topSeverity 2 and an OrangeRed banner.
            BkgColor = GetIconColor(topSeverity);

            TopSevere = AppServices.Notifications.NotificationItems.Where(o => (o.Type == NotificationType.Severe ||
                                                                                o.Type == NotificationType.NonSevere) &&
                                                                                o.Loc.Key == AppServices.Locations.CurrentViewLocation.Key)
                                                                                .OrderBy(o => o.Severity).FirstOrDefault();

            var sortedAlerts = AppServices.Notifications.NotificationItems.Where(o => (o.Type == NotificationType.Severe ||
                                                                              o.Type == NotificationType.NonSevere) &&
                                                                              o.Loc.Key == AppServices.Locations.CurrentViewLocation.Key).OrderBy(x => x.Severity);


            Alerts = new NotificationCollection(sortedAlerts);

            // Count is above zero at this point, so the else branch means two or more alerts; with
            // exactly one, the title is that alert's Description.
            if (AppServices.Notifications.NotificationItems.Count(o => (o.Type == NotificationType.Severe ||
                                                                        o.Type == NotificationType.NonSevere) &&
                                                                        o.Loc.Key == AppServices.Locations.CurrentViewLocation.Key) == 1)
            {
                if (TopSevere != null)
                    Title = TopSevere.Description;
            }
            else
                Title = "Multiple Weather Alerts Exist";
        }

        private void OnNotificationsUpdated(NotificationsUpdated msg)
        {
            Update();
        }

        /// <summary>
        /// Traced mapping: 1 gives Crimson, 2 OrangeRed, 3 Goldenrod, and any other value, such as
        /// 0 or 4, falls to Navy.
        /// </summary>
        internal static SolidColorBrush GetIconColor(int severity)
        {
            switch (severity)
            {
                case 1:
                    return Brushes.Crimson;
                case 2:
                    return Brushes.OrangeRed;
                case 3:
                    return Brushes.Goldenrod;
                default:
                    return Brushes.Navy;
            }
        }

    }
}
