/*
 * Keeps the weather messages current. Four location and unit messages and a 15-minute
 * DispatcherTimer all call Refresh, which fetches from new provider objects and sends each result
 * through Messenger. Start registers the handlers and starts the timer, and Stop removes exactly
 * that set again. Each trigger starts its own Refresh run, and nothing here waits for an earlier
 * run to finish.
 */
namespace SELREFEN.Win7.Services.Weather
{
    using System;
    using System.Linq;
    using System.Windows.Threading;

    using SELREFEN.Win7.Models.Messages;
    using SELREFEN.Win7.Services.Messaging;

    /// <summary>
    /// Refreshes the weather of the viewing location and the alert locations when the locations or
    /// units change and every 15 minutes, and sends the weather messages the pages and the
    /// notification service receive.
    /// </summary>
    public class WeatherService : IAppService
    {
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread it was created on, so the
        /// constructor's thread decides where TimerTick runs.
        /// </summary>
        private readonly DispatcherTimer timer;

        public WeatherService()
        {
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromMinutes(15);
        }

        public void Start()
        {
            Messenger.Register<LocationsInitialized>(this.OnLocationsInitialized);
            Messenger.Register<ViewLocationUpdated>(this.OnViewLocationUpdated);
            Messenger.Register<LocationAdded>(this.OnLocationAdded);
            Messenger.Register<UnitSystemUpdated>(this.OnUnitSystemUpdated);
            this.timer.Tick += this.TimerTick;
            this.timer.Start();
        }

        /// <summary>
        /// Unregisters the same handler delegates Start registered, so these messages no longer
        /// reach this instance.
        /// </summary>
        public void Stop()
        {
            Messenger.UnRegister<LocationsInitialized>(this.OnLocationsInitialized);
            Messenger.UnRegister<ViewLocationUpdated>(this.OnViewLocationUpdated);
            Messenger.UnRegister<LocationAdded>(this.OnLocationAdded);
            Messenger.UnRegister<UnitSystemUpdated>(this.OnUnitSystemUpdated);
            this.timer.Tick -= this.TimerTick;
            this.timer.Stop();
        }

        /// <summary>
        /// True for the icon codes that ThemeService shows as thunderstorm, ice, rain or snow.
        /// </summary>
        public static bool IsPrecipCode(int iconCode)
        {
            // Worked cases: 12 and 35 are true, while 19, 36 and 44 fall between the ranges and
            // are false.
            return (iconCode >= 0 && iconCode <= 18) || iconCode == 35 || (iconCode >= 37 && iconCode <= 43) || (iconCode >= 45 && iconCode <= 47);
        }

        private void OnLocationsInitialized(LocationsInitialized msg)
        {
            this.Refresh();
        }

        private void OnViewLocationUpdated(ViewLocationUpdated msg)
        {
            this.Refresh();
        }

        private void OnLocationAdded(LocationAdded msg)
        {
            this.Refresh();
        }

        private void OnUnitSystemUpdated(UnitSystemUpdated msg)
        {
            this.Refresh();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// New providers are made on every refresh, so each one reads the server settings of the
        /// moment.
        /// </summary>
        public async void Refresh()
        {
            // A failed refresh sends nothing more and waits for the next trigger.
            try
            {
                // Units and view location are read once, so every message of one run uses the same
                // values even if settings change mid-run.
                var units = AppServices.Settings.LocalSettings.Units;
                var viewLocation = AppServices.Locations.CurrentViewLocation;

                if (viewLocation != null)
                {
                    // With ConfigureAwait(false), the code after this await may continue off the
                    // UI thread, so later Messenger.Send calls can come from a worker thread.
                    var obs = await new ObservationProvider().GetCurrentCondition(viewLocation, true, units).ConfigureAwait(false);
                    Messenger.Send(new ObsUpdated { Location = viewLocation, IsViewingLocation = true, Obs = obs });

                    var dailyProvider = new DailyProvider();
                    var obsProvider = new ObservationProvider();
                    // The four fetches run one after another before DailyUpdated is built. If any
                    // one throws, this message and everything after it in the run is skipped.
                    Messenger.Send(new DailyUpdated
                        {
                            Location = viewLocation,
                            IsViewingLocation = true,
                            Daily = await dailyProvider.GetDailyForecast(viewLocation, 10, units).ConfigureAwait(false),
                            Climo = await dailyProvider.GetDailyClimo(viewLocation, 0, 10, units).ConfigureAwait(false),
                            SunRiseSet = await obsProvider.GetSunRiseSet(viewLocation, 10).ConfigureAwait(false),
                            Moon = await obsProvider.GetMoonPhase(viewLocation, 10).ConfigureAwait(false)
                        });

                    Messenger.Send(new SeasonalUpdated { Loc = viewLocation });
                }

                // The viewing location comes first, then every alert location that is not on view.
                var locations = AppServices.Settings.LocalSettings.AlertLocations.Select(o => o.Location).Where(o => viewLocation == null || o.Key != viewLocation.Key).ToList();
                // Alert locations with the view location's key were filtered out above, so the
                // view location appears once, at the front.
                if (viewLocation != null)
                {
                    locations.Insert(0, viewLocation);
                }

                foreach (var loc in locations)
                {
                    // Reference equality. It is true only for the inserted view location object,
                    // since same-key alert entries were removed.
                    var isViewing = loc == viewLocation;
                    // Item1 becomes Hourly and Item2 HourlyByDay. Locations are fetched in turn,
                    // and a failure stops the loop for all later ones.
                    var hourly = await new HourlyProvider().GetHourlyForecast(loc, 48, units).ConfigureAwait(false);
                    Messenger.Send(new HourlyUpdated { Location = loc, IsViewingLocation = isViewing, Hourly = hourly.Item1, HourlyByDay = hourly.Item2 });

                    var severe = await new SevereWxProvider().GetSevereWeather(loc).ConfigureAwait(false);
                    Messenger.Send(new SevereWxUpdated { Location = loc, IsViewingLocation = isViewing, SevereWx = severe });
                }

                // Map layers are sent last and only when every earlier fetch in the run succeeded.
                Messenger.Send(new MapLayersUpdated { Layers = await new MapProvider().GetMapLayers().ConfigureAwait(false) });
            }
            catch
            { }
        }
    }
}
