/*
 * Shows the root settings menu and the Celsius/Fahrenheit toggle. Picking a menu row either swaps
 * a new settings page into the container passed by the parent, sets the title and shows the back
 * button, or sends a metrics beacon and opens a web page in Internet Explorer. The unit toggles
 * store the chosen unit system, save the local settings, announce the change with a
 * UnitSystemUpdated message and send a beacon.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AppServices = SELREFEN.Win7.Services.AppServices;
using System.Diagnostics;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.UI.Controls.Buttons;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Models.Metrics;

#endregion

namespace SELREFEN.Win7.UI.Controls.Settings
{
    /// <summary>
    /// Interaction logic for SettingsList.xaml
    /// </summary>
    public partial class SettingsList : BaseUserControl
    {
        #region Fields (3) 

        /// <summary>
        /// Supplied by the parent through the three-argument constructor; the Show methods write
        /// into them.
        /// </summary>
        private SilverButton settingsBackButton;
        private ContentControl settingsContainer;
        private TextBlock settingsTitle;

        #endregion Fields 

        #region Constructors (2) 

        public SettingsList()
            : base()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML and toggle state are ready
        /// before the parent's controls are stored.
        /// </summary>
        public SettingsList(ContentControl container, TextBlock title, SilverButton backButton)
            : this()
        {
            settingsContainer = container;
            settingsTitle = title;
            settingsBackButton = backButton;
        }

        #endregion Constructors 

        #region Methods (10) 

        // Private Methods (10) 

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also stops the second event, raised when SelectedIndex is reset to -1 below, which
            // has no added items.
            if (e.AddedItems.Count == 0)
                return;

            if (sender.GetType() == typeof(ListView))
            {
                //Check Index
                int i = (sender as ListView).SelectedIndex;

                // Row 0 opens nothing and returns before the reset, so it stays selected.
                if (i == 0)
                    return;

                // Rows map to pages in order: 1 alerts, 2 theme, 3 app settings, 4 help, 5
                // feedback, 6 about; higher indexes do nothing but are still cleared.
                switch (i)
                {
                    case 1:
                        ShowLocationAlerts();
                        break;

                    case 2:
                        ShowThemes();
                        break;

                    case 3:
                        ShowAppSettings();
                        break;

                    case 4:
                        ShowHelp();
                        break;

                    case 5:
                        ShowFeedback();
                        break;

                    case 6:
                        ShowAbout();
                        break;
                }

                // Cleared, so choosing Help or Feedback again, which keep this page, opens it again.
                (sender as ListView).SelectedIndex = -1;
                e.Handled = true;
            }
        }

        private void ShowLocationAlerts()
        {
            // Each visit builds a fresh page that replaces the list in the container; the back
            // button in SettingsMain rebuilds the list.
            settingsContainer.Content = new LocationAlerts.LocationAlerts();
            settingsTitle.Text = "Weather Alerts";
            settingsBackButton.Visibility = Visibility.Visible;
        }
        
        private void ShowThemes()
        {
            settingsContainer.Content = new Theme.Theme();
            settingsTitle.Text = "Theme";
            settingsBackButton.Visibility = Visibility.Visible;
        }

        private void ShowAppSettings()
        {
            settingsContainer.Content = new AppSettings.AppSettings();
            settingsTitle.Text = "App Settings";
            settingsBackButton.Visibility = Visibility.Visible;
        }

        private void ShowHelp()
        {
            AppServices.Metrics.SendBeacon(BeaconType.Help);

            // Opens the help page in a separate Internet Explorer process and leaves the settings
            // container unchanged.
            Process.Start("iexplore.exe", "http://feedback.example/knowledgebase/topics/4177-desktop-apps");
        }

        private void ShowFeedback()
        {
            AppServices.Metrics.SendBeacon(BeaconType.Feedback);

            Process.Start("iexplore.exe", "http://feedback.example/forums/131831-desktop-apps");
            
        }

        private void ShowAbout()
        {
            settingsContainer.Content = new About.About();
            settingsTitle.Text = "About";
            settingsBackButton.Visibility = Visibility.Visible;
        }
        
        /// <summary>
        /// Both toggles come from one stored value, so at most one is checked. A unit system other
        /// than Metric or English leaves both unchecked.
        /// </summary>
        private void Init()
        {
            Celsius.IsChecked = AppServices.Settings.LocalSettings.Units == UnitSystem.Metric;
            Fahrenheit.IsChecked = AppServices.Settings.LocalSettings.Units == UnitSystem.English;
        }

        /// <summary>
        /// Sets both toggles directly instead of reading back the stored value, then saves before
        /// sending the message, so listeners that read the settings see Metric.
        /// </summary>
        private void CelsiusClick(object sender, RoutedEventArgs e)
        {
            //Reset View
            Celsius.IsChecked = true;
            Fahrenheit.IsChecked = false;

            AppServices.Settings.LocalSettings.Units = UnitSystem.Metric;
            AppServices.Settings.SaveLocalSettings();

            Messenger.Send(new UnitSystemUpdated());

            AppServices.Metrics.SendBeacon(BeaconType.UnitsConversion, new Dictionary<string, string>{{"UnitSelected", "Celcius"}});
        }

        private void FahrenheitClick(object sender, RoutedEventArgs e)
        {
            //Reset View
            Celsius.IsChecked = false;
            Fahrenheit.IsChecked = true;

            AppServices.Settings.LocalSettings.Units = UnitSystem.English;
            AppServices.Settings.SaveLocalSettings();

            Messenger.Send(new UnitSystemUpdated());

            AppServices.Metrics.SendBeacon(BeaconType.UnitsConversion, new Dictionary<string, string>{{"UnitSelected", "Farenheit"}});
        }
        #endregion Methods 
    }
}
