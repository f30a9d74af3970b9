/*
 * Creates one instance of each app service in the static constructor and exposes them through
 * settable static properties. Start and Stop call each service's own Start and Stop in a fixed
 * order, with Stop using the same order as Start rather than the reverse. A running flag makes
 * repeated Start calls return early until Stop resets it.
 */
using SELREFEN.Win7.Services.Ads;
using SELREFEN.Win7.Services.Download;
using SELREFEN.Win7.Services.Installation;
using SELREFEN.Win7.Services.Locations;
using SELREFEN.Win7.Services.Metrics;
using SELREFEN.Win7.Services.Notifications;
using SELREFEN.Win7.Services.Settings;
using SELREFEN.Win7.Services.Sockets;
using SELREFEN.Win7.Services.Themes;
using SELREFEN.Win7.Services.Weather;

namespace SELREFEN.Win7.Services
{
    public static class AppServices
    {
        /// <summary>
        /// Guards only Start. Stop always calls every service's Stop, even when Start never ran.
        /// </summary>
        private static bool isRunning;

        /// <summary>
        /// Runs once, before the first use of any member. Because the properties are settable, a
        /// service can be replaced before Start is called.
        /// </summary>
        static AppServices()
        {
            Installer = new InstallerService();
            Notifications = new NotificationService();
            Sockets = new SocketService();
            Locations = new LocationService();
            Settings = new SettingsService();            
            Weather = new WeatherService();
            BackgroundThemes = new ThemeService();
            FileDownloader = new DownloadService();
            Advertisements = new AdsService();
            Metrics = new MetricsService();
        }

        public static NotificationService Notifications { get; set; }
        public static InstallerService Installer { get; set; }
        public static SocketService Sockets { get; set; }
        public static LocationService Locations { get; set; }
        public static SettingsService Settings { get; set; }
        public static WeatherService Weather { get; set; }
        public static ThemeService BackgroundThemes { get; set; }
        public static DownloadService FileDownloader { get; set; }
        public static AdsService Advertisements { get; set; }
        public static MetricsService Metrics { get; set; }

        public static void Start()
        {
            // A second Start without a Stop in between returns immediately, so no service is
            // started twice or re-registers its handlers.
            if (isRunning)
            {
                return;
            }
            
            Installer.Start();
            Notifications.Start();
            Sockets.Start();
            Locations.Start();
            // Settings is started before Advertisements, so the ad service subscribes to settings
            // messages only after the settings service has started.
            Settings.Start();
            Weather.Start();
            BackgroundThemes.Start();
            FileDownloader.Start();
            Advertisements.Start();
            Metrics.Start();

            isRunning = true;
        }

        public static void Stop()
        {
            Installer.Stop();
            Notifications.Stop();
            Sockets.Stop();
            Locations.Stop();
            Settings.Stop();
            Weather.Stop();
            BackgroundThemes.Stop();
            FileDownloader.Stop();
            Advertisements.Stop();
            Metrics.Stop();

            // The flag is cleared after all Stop calls, which allows a later Start to run the
            // whole sequence again.
            isRunning = false;
        }
    }
}
