using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Maps;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;
using SELREFEN.Win7.UI.Controls.Maps;
using SELREFEN.Win7.UI.Controls.Buttons;

namespace SELREFEN.Win7.UI.Controls.PromoBar.PromoItems
{
    /// <summary>
    /// Interaction logic for MapPromo.xaml
    /// </summary>
    public partial class MapPromo : BaseUserControl
    {
        private string time;

        public MapPromo()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.MapPromoLoaded);
            this.Unloaded += new RoutedEventHandler(this.MapPromoUnloaded);
            // Caches the rendered map image as a bitmap.
            MapImage.CacheMode = new BitmapCache();
        }

        public string Time
        {
            get { return time; }
            set { time = value; RaisePropertyChanged("Time"); }
        }

        /// <summary>
        /// Fires method to unregisters the observation updated event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MapPromoUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.UnRegister<ObsUpdated>(this.OnObsUpdated);
            Messenger.UnRegister<ViewLocationUpdated>(this.OnViewLocUpdated);
        }

        /// <summary>
        /// Fires method to register the observation updated event & binds observation details.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MapPromoLoaded(object sender, RoutedEventArgs e)
        {
            // Draws the map once before subscribing, so the preview does not wait for the first
            // message.
            this.Init(AppServices.Locations.CurrentViewLocation);
            Messenger.Register<ObsUpdated>(this.OnObsUpdated);
            Messenger.Register<ViewLocationUpdated>(this.OnViewLocUpdated);
        }

        /// <summary>
        /// Fires on view location update.
        /// </summary>
        /// <param name="msg">View Location Updated message details.</param>
        private void OnViewLocUpdated(ViewLocationUpdated msg)
        {
            this.Init(msg.CurrentViewLocation);
        }

        /// <summary>
        /// Fires on observation data update.
        /// </summary>
        /// <param name="msg">Observation Updated message details.</param>
        private void OnObsUpdated(ObsUpdated msg)
        {
            // Updates for locations other than the one being viewed are ignored, so the preview
            // stays on the viewed location.
            if (msg.IsViewingLocation == true)
            {
                this.Init(msg.Location);
            }
        }

        /// <summary>
        /// Gets Map Image from source file.
        /// </summary>
        /// <param name="loc">Current Location</param>
        private void Init(Location loc)
        {
            var map = new MapProvider();
            // Requests a 130 by 215 image at zoom 7 for the given location.
            var imgURL = map.GetMapServerImage(loc, 130, 215, 7, MapLayerType.Radar);
            // NoCacheNoStore makes every Init fetch a fresh image instead of reusing an earlier
            // one.
            this.MapImage.Source = new BitmapImage(new Uri(imgURL), new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore));
            // The caption records when this image was requested, shown in h:mm tt form, e.g.
            // "updated 3:05 PM".
            this.Time = string.Format("updated {0}", DateTime.Now.ToString("h:mm tt"));
        }

        /// <summary>
        /// Switches the view to the Map events. 
        /// </summary>
        /// <param name="sender">Sender View.</param>
        /// <param name="e">Event Handle.</param>
        private void MapClicked(object sender, RoutedEventArgs e)
        {

            // Opens the full maps view with the ad hidden, then selects MAPS in the nav bar and
            // refreshes the banner ad, as the internal link promos do.
            Messenger.Send<ChangeMainWindow>(new ChangeMainWindow()
                                        {
                                            ControlType = typeof(MapsMain),
                                            ShowBody = false,
                                            IsFullScreen = true,
                                            ShowHeader = false,
                                            ShowFooter = false,
                                            ShowAd = false
                                        });
            SilverToggleButton.ChangeSelection("MAPS", "NAVBAR");
            Messenger.Send<RefreshBannerAd>(new RefreshBannerAd());
        }
    }
}
