/*
 * Code-behind for the current-conditions control. Its three click handlers turn button presses
 * into messenger messages: stepping to the next or previous saved place, or opening the location
 * selector as an overlay. The two step handlers also request a banner ad refresh and record a
 * metrics beacon.
 */
using System.Windows;

using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Locations;

namespace SELREFEN.Win7.UI.Controls.Now
{
    public partial class NowCtrl : BaseUserControl
    {
        #region Constructor and Page Loaders
        public NowCtrl()
        {
            InitializeComponent();
        }

        #endregion

        #region Navigation Handlers
        private void RightNavClicked(object sender, RoutedEventArgs e)
        {
            // The location message goes out before the ad refresh message; both arrow handlers
            // send the same beacon type.
            Messenger.Send(new NextLocation());

            //Refresh to display banner ad
            Messenger.Send(new RefreshBannerAd());

            AppServices.Metrics.SendBeacon(BeaconType.CurrCondMoreFavorite);
        }

        private void LeftNavClicked(object sender, RoutedEventArgs e)
        {
            Messenger.Send(new PreviousLocation());

            //Refresh to display banner ad
            Messenger.Send(new RefreshBannerAd());

            AppServices.Metrics.SendBeacon(BeaconType.CurrCondMoreFavorite);
        }

        /// <summary>
        /// Opens the location selector over the page.
        /// </summary>
        private void LocationsClicked(object sender, RoutedEventArgs e)
        {
            Messenger.Send(new ChangeMainWindow { ControlType = typeof(LocationSelector), IsOverlay = true });
        }
        #endregion
    }
}
