/*
 * Backs the app settings page with two on/off switch pairs, one for starting the app with Windows
 * and one for starting minimized. Load copies the stored local settings into the four flags, and
 * each pair gets opposite values. The two commands pass the chosen switch label to AutoStartApp or
 * StartMinimized. Each handler updates both flags of its pair and, only when the stored value
 * differs, writes the new value through SetAutoStartApp or SetShowWindowOnStartUp, both of which
 * save the local settings.
 */
#region Using Directives

using SELREFEN.Win7.Models.Metrics;
using AppServices = SELREFEN.Win7.Services.AppServices;
using SELREFEN.Win7.Services.Installation;

#endregion

namespace SELREFEN.Win7.UI.Controls.Settings.AppSettings
{
    public class AppSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Load and the command handlers always give the two fields of a pair opposite values.
        /// </summary>
        private bool isStartMinimizedOff;
        private bool isStartMinimizedOn;
        private bool isStartupAppOff;
        private bool isStartupAppOn;

        public bool IsStartupAppOn
        {
            get { return isStartupAppOn; }
            set
            {
                isStartupAppOn = value;
                RaisePropertyChanged("IsStartupAppOn");
            }
        }

        public bool IsStartupAppOff
        {
            get { return isStartupAppOff; }
            set
            {
                isStartupAppOff = value;
                RaisePropertyChanged("IsStartupAppOff");
            }
        }

        public bool IsStartMinimizedOn
        {
            get { return isStartMinimizedOn; }
            set
            {
                isStartMinimizedOn = value;
                RaisePropertyChanged("IsStartMinimizedOn");
            }
        }

        public bool IsStartMinimizedOff
        {
            get { return isStartMinimizedOff; }
            set
            {
                isStartMinimizedOff = value;
                RaisePropertyChanged("IsStartMinimizedOff");
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand around AutoStartApp.
        /// </summary>
        public RelayCommand AutoStartAppCmd
        {
            get
            {
                return new RelayCommand(AutoStartApp);
            }
        }

        public RelayCommand StartMinimizedCmd
        {
            get
            {
                return new RelayCommand(StartMinimized);
            }
        }

        public override void Load()
        {
            base.Load();

            IsStartupAppOn = AppServices.Settings.LocalSettings.IsStartupApp;
            isStartupAppOff = !AppServices.Settings.LocalSettings.IsStartupApp;
            // Starting minimized is stored inverted, as ShowWindowOnStartUp: a stored true gives
            // IsStartMinimizedOn false and IsStartMinimizedOff true.
            IsStartMinimizedOn = !AppServices.Settings.LocalSettings.ShowWindowOnStartUp;

            IsStartMinimizedOff = AppServices.Settings.LocalSettings.ShowWindowOnStartUp;
        }

        private void AutoStartApp(object selectedSwitch)
        {
            // The beacon is sent on every call, before the label is checked, even when nothing
            // changes.
            AppServices.Metrics.SendBeacon(BeaconType.AutoStartApp);

            // The label is compared after ToUpper, so "on" and "On" both match; any other label
            // only sends the beacon.
            switch (selectedSwitch.ToString().ToUpper())
            {
                case "ON":

                    IsStartupAppOn = true;
                    IsStartupAppOff = false;

                    // Skips the installer and the save when the stored value already matches.
                    if (AppServices.Settings.LocalSettings.IsStartupApp == IsStartupAppOn)
                        return;

                    SetAutoStartApp(true);

                    return;

                case "OFF":

                    IsStartupAppOn = false;
                    IsStartupAppOff = true;

                    if (AppServices.Settings.LocalSettings.IsStartupApp == !IsStartupAppOff)
                        return;

                    SetAutoStartApp(false);

                    return;
            }
        }

        private void StartMinimized(object selectedSwitch)
        {
            switch (selectedSwitch.ToString().ToUpper())
            {
                case "ON":

                    IsStartMinimizedOn = true;
                    IsStartMinimizedOff = false;

                    // Example: "ON" with ShowWindowOnStartUp already false returns here, so
                    // nothing is saved and the beacon below is not sent.
                    if (AppServices.Settings.LocalSettings.ShowWindowOnStartUp == !IsStartMinimizedOn)
                        return;

                    SetShowWindowOnStartUp(false);

                    break;

                case "OFF":

                    IsStartMinimizedOn = false;
                    IsStartMinimizedOff = true;

                    if (AppServices.Settings.LocalSettings.ShowWindowOnStartUp == IsStartMinimizedOff)
                        return;

                    SetShowWindowOnStartUp(true);

                    break;
            }

            // Reached only after a stored value changed, or for a label other than ON or OFF,
            // because both matching cases return early when nothing changes.
            AppServices.Metrics.SendBeacon(BeaconType.StartMinimized);
        }

        private void SetAutoStartApp(bool isAutoStart)
        {
            // The installer is called first, so the flag is stored and saved only after
            // MakeAsStartupApp returns.
            InstallerService installer = new InstallerService();
            installer.MakeAsStartupApp(isAutoStart);

            AppServices.Settings.LocalSettings.IsStartupApp = isAutoStart;
            AppServices.Settings.SaveLocalSettings();
        }

        private void SetShowWindowOnStartUp(bool showWindowOnStartUp)
        {
            AppServices.Settings.LocalSettings.ShowWindowOnStartUp = showWindowOnStartUp;
            AppServices.Settings.SaveLocalSettings();
        }
    }
}
