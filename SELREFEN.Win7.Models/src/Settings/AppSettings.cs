using System;
using SELREFEN.Win7.Models.Backgrounds;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.UserProfile;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Settings
{
    /// <summary>
    /// Model for application settings, this is preserved across upgrades
    /// </summary>
    public class AppSettings : AbstractModel
    {
        /// <summary>
        /// These defaults hold for a fresh install. XmlSerializer runs this constructor first and
        /// then overwrites each property found in the stored settings.
        /// </summary>
        public AppSettings()
        {
            LastUpgradeOffer = DateTime.Now;
            IsProductionMode = true;
            // Each construction makes a new Guid, so an install keeps its ID only if the stored
            // value is loaded over this one.
            InstallID = Guid.NewGuid();
            ShowWindowOnStartUp = true;
            Units = UnitSystem.English;
            AlertLocations = new AlertLocationCollection();
            IsAlertsOn = true;
            // Default main window size is 910 by 512 in WPF device-independent units.
            MainWindowSize = new System.Windows.Size() { Width = 910, Height = 512 };
            BkgThemeType = ThemeType.Default;
            TaskBarLocation = new Location.Location();
            UserProfile = new ProfileInfo();
            IsUpgrading = false;
            // EULA acceptance defaults to true, so a fresh settings object already counts as
            // accepted.
            IsEULAAccepted = true;
        }

        /// <summary>
        /// Main window size
        /// </summary>
        public System.Windows.Size MainWindowSize { get; set; }

        /// <summary>
        /// User's currently set geo-location in task bar button
        /// </summary>
        public Location.Location TaskBarLocation { get; set; }

        /// <summary>
        /// Units for temperature and wind
        /// </summary>
        public UnitSystem Units { get; set; }
        
        /// <summary>
        /// Helps track if a user already accepted the EULA
        /// </summary>
        public bool IsEULAAccepted { get; set; }
        
        /// <summary>
        /// Tracks the date where a customer is last offered to upgrade 
        /// </summary>
        public DateTime LastUpgradeOffer { get; set; }

        /// <summary>
        /// Configuration setting of which API the application will use
        /// </summary>
        public bool IsProductionMode { get; set; }
        
        /// <summary>
        /// Unique Guid to save for every single install so we can track session by installs and not network guids
        /// </summary>
        public Guid InstallID { get; set; }

        /// <summary>
        /// Tells the application to show the window when it starts up.  If false, it'll just be in the tray
        /// </summary>
        public bool ShowWindowOnStartUp { get; set; }

        /// <summary>
        /// CoBrand metric field  
        /// </summary>
        public string CoBrand { get; set; }

        /// <summary>
        /// Enable or disable alerts
        /// </summary>
        public bool IsAlertsOn { get; set; }

        /// <summary>
        /// Collection of saved locations that the user would like to receive notifications
        /// </summary>
        public AlertLocationCollection AlertLocations { get; set; }

        /// <summary>
        /// Background theme setting
        /// </summary>
        public ThemeType BkgThemeType { get; set; }

        /// <summary>
        /// Demographic user info
        /// </summary>
        public ProfileInfo UserProfile { get; set; }

        /// <summary>
        /// Has the user completed the first time wizard
        /// </summary>
        public bool IsFTLWizardCompleted { get; set; }

        /// <summary>
        /// Is the application being upgraded.  
        /// </summary>
        public bool IsUpgrading { get; set; }

        /// <summary>
        /// Application has been added to the start up registry key
        /// </summary>
        public bool IsStartupApp { get; set; }
    }
}
