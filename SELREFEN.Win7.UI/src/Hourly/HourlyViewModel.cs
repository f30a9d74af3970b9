/*
 * Splits up to 16 hourly forecasts for the viewed location into two pages of eight for HourlyMain.
 * Load registers for view-location and hourly-update messages, sends a beacon and starts a fetch,
 * and UnLoad drops both registrations. A location goes through the async Init, which calls the
 * hourly provider and hands the forecast list to the synchronous Init that rebuilds both
 * collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;

namespace SELREFEN.Win7.UI.Controls.Hourly
{
    public class HourlyViewModel : BaseViewModel
    {
        /// <summary>
        /// Public fields rather than properties, so HourlyMain assigns them to its lists in code;
        /// the same instances are kept and refilled in place.
        /// </summary>
        public ObservableCollection<HourlyViewModelItem> PageOneItems;
        public ObservableCollection<HourlyViewModelItem> PageTwoItems;

        public HourlyViewModel()
        {
            PageOneItems = new ObservableCollection<HourlyViewModelItem>();
            PageTwoItems = new ObservableCollection<HourlyViewModelItem>();
        }

        public override void Load()
        {
            Location loc = AppServices.Locations.CurrentViewLocation;
            Messenger.Register<ViewLocationUpdated>(OnViewLocUpdated);
            Messenger.Register<HourlyUpdated>(OnHourlyUpdated);
            AppServices.Metrics.SendBeacon(BeaconType.WeatherHourly);
            Init(loc);
            base.Load();
        }        

        public override void UnLoad()
        {
            Messenger.UnRegister<ViewLocationUpdated>(OnViewLocUpdated);
            Messenger.UnRegister<HourlyUpdated>(OnHourlyUpdated);

            base.UnLoad();
        }

        private void OnHourlyUpdated(HourlyUpdated msg)
        {
            if (msg.IsViewingLocation)
            {
                Init(msg.Hourly);
            }
        }

        private void OnViewLocUpdated(ViewLocationUpdated msg)
        {
            Init(msg.CurrentViewLocation);
        }

        private async void Init(Location loc)
        {
            var provider = new HourlyProvider();
            var res = await provider.GetHourlyForecast(loc, 48, AppServices.Settings.LocalSettings.Units);
            Init(res.Item1);
        }

        private void Init(IEnumerable<Models.Weather.HourlyForecast> hrly)
        {
            PageOneItems.Clear();
            PageTwoItems.Clear();

            int i = 0;
            // The first 16 entries as the provider returns them are sorted by local time; counters
            // 0 to 7 go to page one and 8 to 15 to page two, so 10 forecasts give pages of 8 and
            // 2.
            foreach (var h in hrly.Take(16).OrderBy(o => o.LocalTime))
            {
                if (i <= 7)
                {
                    PageOneItems.Add(new HourlyViewModelItem(h));
                }
                else
                {
                    PageTwoItems.Add(new HourlyViewModelItem(h));
                }
                i++;
            }
        }
    }
}
