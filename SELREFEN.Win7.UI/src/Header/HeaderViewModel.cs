/*
 * Keeps the header's city name, weather phrase, icon and navigation flag in step with the location
 * on screen. Load fills the header for the current view location and subscribes to three messages,
 * and UnLoad drops the same three. Observation updates for the viewed place and view-location
 * changes both go through InitData, while a deleted location only recomputes the navigation flag.
 */
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;

namespace SELREFEN.Win7.UI.Controls.Header
{
    public class HeaderViewModel : BaseViewModel
    {
        private bool   enableNavigation;
        private string cityName;
        private string iconPath;
        private string wxPhrase;

        /// <summary>
        /// Each setter stores the value and raises PropertyChanged under the property's name on
        /// every assignment; that string must match for bindings to refresh.
        /// </summary>
        public bool EnableNavigation
        {
            get { return enableNavigation; }
            set
            {
                enableNavigation = value;
                RaisePropertyChanged("EnableNavigation");
            }
        }

        public string CityName
        {
            get { return cityName; }
            set
            {
                cityName = value;
                RaisePropertyChanged("CityName");
            }
        }

        public string WxPhrase
        {
            get { return wxPhrase; }
            set
            {
                wxPhrase = value;
                RaisePropertyChanged("WxPhrase");
            }
        }

        public string IconPath
        {
            get { return iconPath; }
            set
            {
                iconPath = value;
                RaisePropertyChanged("IconPath");
            }
        }

        public override void Load()
        {
            // In the designer nothing is fetched or registered, and base.Load is skipped.
            if (DesignMode)
            {
                return;
            }

            InitData(AppServices.Locations.CurrentViewLocation);

            Messenger.Register<ObsUpdated>(OnObsUpdated);
            Messenger.Register<ViewLocationUpdated>(OnViewLocationUpdated);
            Messenger.Register<LocationDeleted>(OnLocationDeleted);
            base.Load();
        }

        private void OnViewLocationUpdated(ViewLocationUpdated msg)
        {
            InitData(msg.CurrentViewLocation);
        }

        public override void UnLoad()
        {
            Messenger.UnRegister<ObsUpdated>(OnObsUpdated);
            Messenger.UnRegister<ViewLocationUpdated>(OnViewLocationUpdated);
            Messenger.UnRegister<LocationDeleted>(OnLocationDeleted);
            base.UnLoad();
        }

        private void OnObsUpdated(ObsUpdated msg)
        {
            if (msg.IsViewingLocation)
            {
                InitData(msg.Location);
            }
        }

        private void OnLocationDeleted(LocationDeleted msg)
        {
            // Navigation between places is only offered with at least two saved locations: a count
            // of 2 gives true, 1 gives false.
            EnableNavigation = AppServices.Locations.SavedLocations.Count > 1;
        }

        private async void InitData(Location loc)
        {
            // Set before the await, so the flag updates even when the fetch later yields nothing.
            EnableNavigation = AppServices.Locations.SavedLocations.Count > 1;
            var provider = new ObservationProvider();
            var cur = await provider.GetCurrentCondition(loc, true, AppServices.Settings.LocalSettings.Units);
            // With no current condition, or once another place is viewed, the header keeps whatever
            // it showed before.
            if (cur == null || !object.Equals(loc, AppServices.Locations.CurrentViewLocation))
            {
                return;
            }
            CityName = AppServices.Locations.CurrentViewLocation.FormattedName;
            // A condition with Temp 72 and Text Sunny gives "72° Sunny"; the icon path points at a
            // PNG in this assembly's resources named after the icon code.
            WxPhrase = string.Format("{0}° {1}", cur.Temp, cur.Text);
            IconPath = string.Format("/SELREFEN.Win7.UI;component/Assets/WxIcons/{0}.png", cur.IconCode);
        }
    }
}
