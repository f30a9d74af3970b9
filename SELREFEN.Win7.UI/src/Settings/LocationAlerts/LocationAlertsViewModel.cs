/*
 * Exposes the saved alert locations from the local settings and lets the view switch the alert for
 * one location on or off. The constructor starts with an empty collection, which Load replaces
 * with the stored one. Each command marks the matching stored entries, saves the local settings
 * and reassigns SavedAlertLocations so the view is notified.
 */
#region Using Directives

using System.Linq;
using AppServices = SELREFEN.Win7.Services.AppServices;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Models.Location;

#endregion

namespace SELREFEN.Win7.UI.Controls.Settings.LocationAlerts
{
    public class LocationAlertsViewModel : BaseViewModel
    {
        #region Fields (1) 

        private AlertLocationCollection savedAlertLocations;

        #endregion Fields 

        #region Constructors (1) 

        public LocationAlertsViewModel()
        {
            SavedAlertLocations = new AlertLocationCollection();  
        }

        #endregion Constructors 

        #region Delegates and Events (4) 

        public override void Load()
        {
            base.Load();

            SavedAlertLocations = AppServices.Settings.LocalSettings.AlertLocations;
        }
        
        public AlertLocationCollection SavedAlertLocations
        {
            get
            {
                return savedAlertLocations;
            }
            set
            {
                savedAlertLocations = value;
                // Raised on every assignment, even when the same collection is set again, so the
                // reassignment in the alert handlers always notifies the view.
                RaisePropertyChanged("SavedAlertLocations");
            }
        }


        // Commands (2)

        public RelayCommand WeatherAlertOnCmd
        {
            get
            {
                return new RelayCommand(WeatherAlertOn);
            }
        }

        public RelayCommand WeatherAlertOffCmd
        {
            get
            {
                return new RelayCommand(WeatherAlertOff);
            }
        }

        #endregion Delegates and Events 

        #region Methods (2) 

        // Private Methods (2) 

        private void WeatherAlertOn(object location)
        {
            Location loc = (Location)location;

            // Matches on FormattedName after ToLower on both sides, so case is ignored, and
            // updates every matching entry, so duplicates of one place all change; when nothing
            // matches, nothing changes but the settings are still saved.
            AppServices.Settings.LocalSettings.AlertLocations.Where(i => i.Location.FormattedName.ToLower() == loc.FormattedName.ToLower()).ToList().ForEach(i => i.IsActiveAlert = true);

            AppServices.Settings.SaveLocalSettings();
            SavedAlertLocations = AppServices.Settings.LocalSettings.AlertLocations;
        }

        private void WeatherAlertOff(object location)
        {
            Location loc = (Location)location;

            AppServices.Settings.LocalSettings.AlertLocations.Where(i => i.Location.FormattedName.ToLower() == loc.FormattedName.ToLower()).ToList().ForEach(i => i.IsActiveAlert = false);

            AppServices.Settings.SaveLocalSettings();
            SavedAlertLocations = AppServices.Settings.LocalSettings.AlertLocations;
        }

        #endregion Methods 
    }
}
