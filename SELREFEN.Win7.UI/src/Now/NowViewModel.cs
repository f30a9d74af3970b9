/*
 * Backs the current-conditions view for the place being viewed. Load registers four message
 * handlers and calls InitData, which fetches the observation and moon phase and formats them into
 * bindable strings, with units taken from the settings. Later view-location and observation
 * messages call InitData again. Notification messages only refresh the rain phrase, and location
 * deletion only recomputes whether navigation is enabled. The alert toggle command sends an
 * UpdateAlertLocations message for the viewed place, and UnLoad removes the same four
 * registrations.
 */
using System.Linq;
using System.Windows;

using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Models.Notifications;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;

namespace SELREFEN.Win7.UI.Controls.Now
{
    public class NowViewModel : BaseViewModel
    {

        #region Private Members
        /// <summary>
        /// Set from the saved-location count in InitData and OnLocationDeleted; it is true only
        /// when more than one place is saved.
        /// </summary>
        private bool enableNavigation;
        private string cityName;
        private string dewPoint;
        private string feelsLike;
        private string humidity;
        private string iconPath;
        private string moonPhase;
        private string pressure;
        private string rain;
        private bool showInTaskBar;
        private Visibility showRainPhrase;
        private string sunRise;
        private string sunSet;
        private string uv;
        private string visibility;
        private string wind;
        private double windAngle;
        private bool wxNotifications;
        private string wxPhrase;
        #endregion

        #region Properties
        public bool EnableNavigation
        {
            get { return enableNavigation; }
            set
            {
                enableNavigation = value;
                RaisePropertyChanged("EnableNavigation");
            }
        }

        public bool ShowInTaskBar
        {
            get { return showInTaskBar; }
            set
            {
                showInTaskBar = value;
                RaisePropertyChanged("ShowInTaskBar");
            }
        }

        public string Rain
        {
            get { return rain; }
            set
            {
                rain = value;
                RaisePropertyChanged("Rain");
            }
        }

        public string CityName
        {
            get { return cityName; }
            set { cityName = value; RaisePropertyChanged("CityName"); }
        }

        public string WxPhrase
        {
            get { return wxPhrase; }
            set { wxPhrase = value; RaisePropertyChanged("WxPhrase"); }
        }

        public string IconPath
        {
            get { return iconPath; }
            set { iconPath = value; RaisePropertyChanged("IconPath"); }
        }

        public string FeelsLike
        {
            get { return feelsLike; }
            set { feelsLike = value; RaisePropertyChanged("FeelsLike"); }
        }

        public string Wind
        {
            get { return wind; }
            set { wind = value; RaisePropertyChanged("Wind"); }
        }

        public double WindAngle
        {
            get { return windAngle; }
            set { windAngle = value; RaisePropertyChanged("WindAngle"); }
        }

        public string Humidity
        {
            get { return humidity; }
            set { humidity = value; RaisePropertyChanged("Humidity"); }
        }

        public string DewPoint
        {
            get { return dewPoint; }
            set { dewPoint = value; RaisePropertyChanged("DewPoint"); }
        }

        public string Pressure
        {
            get { return pressure; }
            set { pressure = value; RaisePropertyChanged("Pressure"); }
        }

        /// <summary>
        /// Because this is a string property named Visibility, the bare name Visibility in an
        /// expression inside this class means this property. That is why UpdateRainNotification
        /// spells out System.Windows.Visibility.
        /// </summary>
        public string Visibility
        {
            get { return visibility; }
            set { visibility = value; RaisePropertyChanged("Visibility"); }
        }

        public Visibility ShowRainPhrase
        {
            get { return showRainPhrase; }
            set { showRainPhrase = value; RaisePropertyChanged("ShowRainPhrase"); }
        }

        public bool WxNotifications
        {
            get { return wxNotifications; }
            set { wxNotifications = value; RaisePropertyChanged("WxNotifications"); }
        }

        public string Uv
        {
            get { return uv; }
            set { uv = value; RaisePropertyChanged("Uv"); }
        }

        public string SunRise
        {
            get { return sunRise; }
            set { sunRise = value; RaisePropertyChanged("SunRise"); }
        }

        public string SunSet
        {
            get { return sunSet; }
            set { sunSet = value; RaisePropertyChanged("SunSet"); }
        }

        public string MoonPhase
        {
            get { return moonPhase; }
            set { moonPhase = value; RaisePropertyChanged("MoonPhase"); }
        }

        /// <summary>
        /// A new command is built on each get. It reads WxNotifications when it runs, so the bound
        /// toggle must already have written its new value: true adds the viewed place to the alert
        /// locations, and false removes it.
        /// </summary>
        public RelayCommand WxNotifyClicked
        {
            get { return new RelayCommand(() => { NotificationChanged(WxNotifications); }); }
        }
        #endregion

        #region BaseViewModel Overrides
        public override void Load()
        {
            // In the designer nothing is registered or fetched, and base.Load is skipped as well.
            if (DesignMode)
                return;

            AppServices.Metrics.SendBeacon(BeaconType.WeatherNow);
            //Register the home screen messages

            Messenger.Register<ObsUpdated>(OnObsUpdated);
            Messenger.Register<ViewLocationUpdated>(OnViewLocUpdated);
            Messenger.Register<NotificationsUpdated>(OnNotificationsUpdated);
            Messenger.Register<LocationDeleted>(OnLocationDeleted);

            InitData(AppServices.Locations.CurrentViewLocation);
            // base.Load runs last, after the registrations and the first InitData call. InitData
            // returns at its first pending await, so base.Load does not wait for the fetch.
            base.Load();
        }

        public override void UnLoad()
        {
            // App messages..
            Messenger.UnRegister<ObsUpdated>(OnObsUpdated);
            Messenger.UnRegister<ViewLocationUpdated>(OnViewLocUpdated);
            Messenger.UnRegister<NotificationsUpdated>(OnNotificationsUpdated);
            Messenger.UnRegister<LocationDeleted>(OnLocationDeleted);

            base.UnLoad();
        }
        #endregion

        #region Messenger Handler
        private void OnNotificationsUpdated(NotificationsUpdated msg)
        {
            // Only the rain phrase depends on notifications here, so the weather fields are not
            // fetched again.
            UpdateRainNotification();
        }

        private void OnViewLocUpdated(ViewLocationUpdated msg)
        {
            InitData(msg.CurrentViewLocation);
        }

        private void OnObsUpdated(ObsUpdated msg)
        {
            // Observations for a place that is not on screen are ignored.
            if (msg.IsViewingLocation)
                InitData(msg.Location);
        }

        /// <summary>
        /// A deletion can leave a single saved place, and then navigation is disabled; no data is
        /// fetched again here.
        /// </summary>
        private void OnLocationDeleted(LocationDeleted msg)
        {
            // Enable the nav buttons
            EnableNavigation = AppServices.Locations.SavedLocations.Count > 1;
        }
        #endregion

        /// <summary>
        /// Callers do not wait for this method. Of overlapping calls, only those for the place still
        /// viewed set the properties when their own fetches finish.
        /// </summary>
        private async void InitData(Location loc)
        {
            // Enable the nav buttons
            EnableNavigation = AppServices.Locations.SavedLocations.Count > 1;

            var provider = new ObservationProvider();
            // EnableNavigation was set before this await, so it updates even when the fetch
            // returns null.
            var condition = await provider.GetCurrentCondition(loc, true, AppServices.Settings.LocalSettings.Units);

            // A null condition, or one for a place no longer viewed, leaves every field as the
            // previous load set it.
            if (condition != null && object.Equals(loc, AppServices.Locations.CurrentViewLocation))
            {
                // English gives °F, mph, in and mi, and any other unit system gives °C, kmh, mb
                // and km. Example: FeelsLike 72 under English becomes "72°F", and direction string
                // W with speed 10 gives "W 10 mph".
                var tempunits = AppServices.Settings.LocalSettings.Units == UnitSystem.English ? "°F" : "°C";
                var windunits = AppServices.Settings.LocalSettings.Units == UnitSystem.English ? "mph" : "kmh";
                var pressureunits = AppServices.Settings.LocalSettings.Units == UnitSystem.English ? "in" : "mb";
                var visibilityunits = AppServices.Settings.LocalSettings.Units == UnitSystem.English ? "mi" : "km";

                FeelsLike = string.Format("{0}{1}", condition.FeelsLike, tempunits);
                Wind = string.Format("{0} {1} {2}", condition.Wind.DirectionString, condition.Wind.Speed, windunits);

                // Humidity, dew point, pressure and visibility each show "n/a" when their value is
                // null.
                Humidity = condition.Humidity != null ? string.Format("{0}%", condition.Humidity) : "n/a";

                DewPoint = condition.DewPoint != null ? string.Format("{0}{1}", condition.DewPoint, tempunits) : "n/a";

                Pressure = condition.Pressure != null ? string.Format("{0} {1}", condition.Pressure, pressureunits) : "n/a";

                Visibility = condition.Visibility != null ? string.Format("{0} {1}", condition.Visibility, visibilityunits) : "n/a";
                Uv = string.Format("{0} {1}", condition.UV.Index, condition.UV.Text);

                // When SunRiseSet is null, SunRise and SunSet keep the text from the previous
                // load. The format "h:mm tt" gives a 12-hour time such as 6:05 followed by the
                // culture's AM/PM designator.
                if (condition.SunRiseSet != null)
                {
                    SunRise = condition.SunRiseSet.Rise != null ? condition.SunRiseSet.Rise.Value.ToString("h:mm tt") : "n/a";
                    SunSet = condition.SunRiseSet.Set != null ? condition.SunRiseSet.Set.Value.ToString("h:mm tt") : "n/a";
                }

                // CurrentViewLocation equals loc here, as checked above with no await in between.
                CityName = AppServices.Locations.CurrentViewLocation.FormattedName;
                WxPhrase = string.Format("{0}° {1}", condition.Temp, condition.Text);

                // When Temp and Text both format as empty, the result "° " trims to "°", so the
                // phrase is cleared instead of showing a lone degree sign.
                if (WxPhrase.Trim() == "°") WxPhrase = "";

                // The icon code names a PNG in this assembly's Assets/WxIcons folder; for example,
                // code 12 gives .../WxIcons/12.png.
                IconPath = string.Format("/SELREFEN.Win7.UI;component/Assets/WxIcons/{0}.png", condition.IconCode);

                // The view may switch while this second fetch is pending, so the location is
                // checked again. An early return leaves MoonPhase, the alert toggle, the taskbar
                // flag and the rain phrase as they were.
                MoonPhaseCollection phases = await provider.GetMoonPhase(loc, 1);
                if (!object.Equals(loc, AppServices.Locations.CurrentViewLocation))
                    return;

                // A null result keeps the previous MoonPhase, an empty collection shows "n/a", and
                // otherwise the first phase's phrase is used.
                if (phases != null)
                    MoonPhase = phases.Count >= 1 ? string.Format("{0}", phases[0].Phrase) : "n/a";

                // The alert toggle reflects whether loc is an active alert location.
                WxNotifications = AppServices.Settings.LocalSettings.AlertLocations.Any(o => o.Location.Key == loc.Key && o.IsActiveAlert);
                // Matched by Key, not by object identity.
                ShowInTaskBar = AppServices.Settings.LocalSettings.TaskBarLocation.Key == loc.Key;

                UpdateRainNotification();
            }
        }

        /// <summary>
        /// Takes the first Precip notification for the viewed place, in the service's order. When
        /// there is none, only the phrase is collapsed: Rain keeps its old text, but it is hidden.
        /// </summary>
        private void UpdateRainNotification()
        {
            var rain = AppServices.Notifications.NotificationItems.Where(o => o.Loc.Key == AppServices.Locations.CurrentViewLocation.Key && o.Type == NotificationType.Precip);
            var firstRain = rain.FirstOrDefault();

            if (firstRain != null)
            {
                ShowRainPhrase = System.Windows.Visibility.Visible;
                Rain = firstRain.Text;
            }
            else
                ShowRainPhrase = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Uses CurrentViewLocation at the moment of the click, not the place InitData last loaded.
        /// Each message carries either an addition or a removal, never both.
        /// </summary>
        private void NotificationChanged(bool status)
        {
            if (status)
            {
                var msg = new UpdateAlertLocations();
                msg.AddLocations.Add(AppServices.Locations.CurrentViewLocation);
                Messenger.Send(msg);
            }
            else
            {
                var msg = new UpdateAlertLocations();
                msg.RemoveLocations.Add(AppServices.Locations.CurrentViewLocation);
                Messenger.Send(msg);
            }
        }

    }
}
