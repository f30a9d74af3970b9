/*
 * Builds and sends metric beacons from the configuration that MetricsProvider loads. Start
 * subscribes to SettingsInitialized, and on that message the config is fetched and an AppLaunch
 * beacon is sent. SendBeacon looks up the beacon type's name in Config.Beacons and fills %%TOKEN%%
 * placeholders from caller values, settings, the environment and the counters kept here. It then
 * appends a random Rdm value, escapes the URL and passes it to the provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services.Messaging;
using System.Text.RegularExpressions;

namespace SELREFEN.Win7.Services.Metrics
{       
    public class MetricsService : IAppService
    {
        #region "State"
        /// <summary>
        /// These counters feed %%VIDEO_START%% and %%VIDEO_COMPLETE%%, and nothing in this class
        /// resets them.
        /// </summary>
        private int videoStarts;
        private int videoCompleted;
        /// <summary>
        /// The type of the last beacon actually sent, read by %%OMNITURE_LAST_PAGE%%, so each URL
        /// reports the beacon sent before it.
        /// </summary>
        private BeaconType lastBeacon;

        public MetricsConfig Config { get; set; }        
        /// <summary>
        /// Both sizes are written from outside; if left unset they are 0 and %%SCREEN_SIZE%%
        /// becomes Width0:Height0.
        /// </summary>
        public double ScreenWidth { get; set; }        
        public double ScreenHeight { get; set; }
        #endregion
        #region "Event Handlers"
        public void Start()
        {
            Messenger.Register<SettingsInitialized>(OnSettingsInit);
        }

        public void Stop()
        {
            Messenger.UnRegister<SettingsInitialized>(OnSettingsInit);
        }
        #endregion

        // This is a hack, but in some cases we can't listen for events. This will keep the count
        public void VideoStarted()
        {
            videoStarts++;
        }

        public void VideoCompleted()
        {
            videoCompleted++;
        }

        private async void OnSettingsInit(SettingsInitialized msg)
        {
            var provider = new MetricsProvider();

            // The load finishes before AppLaunch is sent, so the first beacon can find its URL; a
            // null result leaves SendBeacon to retry the load.
            Config = await provider.GetConfig(AppServices.Settings.LocalSettings.IsProductionMode).ConfigureAwait(false);
            
            // We only do the SessionBegin beacon
            SendBeacon(BeaconType.AppLaunch);
        }

        public async void SendBeacon(BeaconType type, Dictionary<string, string> param)
        {
            var provider = new MetricsProvider();

            // Why are we doing this? The file seems to go missing mysteriously sometimes. Make sure we always have a decent copy
            if (Config == null || Config.Beacons == null)
                Config = await provider.GetConfig(AppServices.Settings.LocalSettings.IsProductionMode).ConfigureAwait(false);

            // If the reload above also fails, nothing is sent.
            if (Config == null || Config.Beacons == null)
                return;

            // Beacons are keyed by the enum member name, so BeaconType.AppLaunch needs a beacon
            // named AppLaunch in the XML; types with no entry are silently skipped.
            if (Config.Beacons.ContainsKey(type.ToString()))
            {
                var rawUrl = Config.Beacons[type.ToString()];
              
                DateTime time = DateTime.Now;
                Random rnd = new Random(time.Millisecond);
                // Next(999999999) yields 0 to 999999998, appended as &Rdm=n, which expects the
                // template to already hold a query string.
                var rndmParam = rnd.Next(999999999);

                var subsUrl = ReplaceParameters(rawUrl, param) + string.Format("&{0}={1}", "Rdm", rndmParam);

                // Substituted values such as the timestamp may contain spaces; escaping happens
                // once here over the whole URL, not per value.
                var finalUrl = Uri.EscapeUriString(subsUrl);
                // Send request
                await provider.SendBeacon(finalUrl).ConfigureAwait(false);

                lastBeacon = type;
            }
        }

        public void SendBeacon(BeaconType type)
        {
            SendBeacon(type, new Dictionary<string, string>());
        }

        private string ReplaceParameters(string url, Dictionary<string, string> param)
        {
            string newUrl = url;

            // Caller keys are uppercased and replaced first, so a caller value beats a global
            // token of the same name: key city fills %%CITY%% before the global pass.
            foreach (var item in param)
            {
                // Replacing %% params
                var key = string.Format("%%{0}%%", item.Key.ToUpper());                
                newUrl = newUrl.Replace(key, item.Value);
            }

            // Global params
            var appVersion = Assembly.GetEntryAssembly().GetName().Version;
            newUrl = newUrl.Replace("%%TIMESTAMP%%", DateTime.Now.ToUniversalTime().ToString());
            newUrl = newUrl.Replace("%%APP_GUID%%", AppServices.Settings.LocalSettings.InstallID.ToString());
            newUrl = newUrl.Replace("%%TRACKING_CODE%%", AppServices.Settings.LocalSettings.InstallID.ToString());
            newUrl = newUrl.Replace("%%CARRIER%%", "Desktop");
            newUrl = newUrl.Replace("%%LOCATION%%", AppServices.Locations.CurrentViewLocation == null ? DefaultLocation : AppServices.Locations.CurrentViewLocation.Key);
            newUrl = newUrl.Replace("%%USER_AGENT%%", AppServices.Settings.LocalSettings.InstallID.ToString());            
            newUrl = newUrl.Replace("%%DEVICE%%", Environment.OSVersion.Platform.ToString());
            newUrl = newUrl.Replace("%%PLATFORM%%", Environment.OSVersion.Platform.ToString());
            newUrl = newUrl.Replace("%%OS_VERSION%%", Environment.OSVersion.Version.ToString());
            newUrl = newUrl.Replace("%%APP_VERSION%%", string.Format("{0}.{1}.{2}", appVersion.Major, appVersion.Minor, appVersion.Build)); 
            newUrl = newUrl.Replace("%%LOCALE%%", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            newUrl = newUrl.Replace("%%TIME_OF_DAY%%", DateTime.Now.TimeOfDay.ToString());
            newUrl = newUrl.Replace("%%DAY_OF_WEEK%%", DateTime.Now.DayOfWeek.ToString());
            newUrl = newUrl.Replace("%%DAY_TYPE%%", DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday ? "weekday" : "weekend");
            newUrl = newUrl.Replace("%%ORIENTATION%%", "Landscape");
            newUrl = newUrl.Replace("%%SCREEN_SIZE%%", string.Format("Width{0}:Height{1}", ScreenWidth, ScreenHeight));
            newUrl = newUrl.Replace("%%OMNITURE_LAST_PAGE%%", lastBeacon.ToString());
            newUrl = newUrl.Replace("%%AD_ENABLED%%", "yes");
            newUrl = newUrl.Replace("%%VIDEO_START%%", videoStarts.ToString());
            newUrl = newUrl.Replace("%%UNITSELECTED%%", AppServices.Settings.LocalSettings.Units == UnitSystem.English ? "F" : "C");
            newUrl = newUrl.Replace("%%THEMESELECTED%%", AppServices.Settings.LocalSettings.BkgThemeType.ToString());
            newUrl = newUrl.Replace("%%VIDEO_COMPLETE%%", videoCompleted.ToString());
            newUrl = newUrl.Replace("%%TIME_ZONE%%", TimeZone.CurrentTimeZone.StandardName);
            // A null CoBrand falls back to DefaultCoBrand for all three cobrand-style tokens.
            newUrl = newUrl.Replace("%%COBRAND%%", AppServices.Settings.LocalSettings.CoBrand ?? DefaultCoBrand );
            newUrl = newUrl.Replace("%%APP_SOURCE%%", AppServices.Settings.LocalSettings.CoBrand ?? DefaultCoBrand);
            newUrl = newUrl.Replace("%%COBRAND_SOURCE%%", AppServices.Settings.LocalSettings.CoBrand ?? DefaultCoBrand);
            newUrl = newUrl.Replace("%%APP_START_STATE%%", AppServices.Settings.LocalSettings.ShowWindowOnStartUp ? "Maximized" : "Minimized");
            newUrl = newUrl.Replace("%%STARTMINMAX%%", AppServices.Settings.LocalSettings.ShowWindowOnStartUp ? "max" : "min");
            newUrl = newUrl.Replace("%%NUM_SAVED_LOCATIONS%%", AppServices.Locations.SavedLocations.Count.ToString());
            newUrl = newUrl.Replace("%%THEME%%", AppServices.Settings.LocalSettings.BkgThemeType.ToString());
            
            // Add randomatic param
            var rnd = new Random();            
            newUrl = newUrl.Replace("%%RANDOM%%", rnd.Next().ToString());

            // Replace remaining params
            newUrl = ReplaceMissingParameters(newUrl);

            return newUrl;
        }

        private string ReplaceMissingParameters(string txt)
        {
            // Find all strings between "%%....%%"
            Regex r = new Regex("[%][%]+[A-Za-z0-9_]+[%][%]");           

            MatchCollection matches = r.Matches(txt);            
            foreach (var item in matches)
            {
                // Replace swaps every occurrence of a token at once, so when a token repeats, its
                // later matches find nothing left to replace.
                txt = txt.Replace(item.ToString(), DefaultParam);
            }

            return txt;
        }

        #region "Hardcoded Defaults"
            /// <summary>
            /// Fallbacks: DefaultLocation when no location is in view, DefaultCoBrand when CoBrand
            /// is null, and DefaultParam for any unfilled token.
            /// </summary>
            const string DefaultLocation = "nl";
            const string DefaultCoBrand = "weather";
            const string DefaultParam = "nl";
        #endregion
    }
}
