/*
 * Builds the data for the ten-day forecast screen. A view model fetches the forecast, climate
 * averages, sunrise and sunset, and moon data for the viewed location. It pairs each forecast day
 * with the matching entries by calendar month and day, then splits the resulting items across two
 * pages. It rebuilds when the messenger reports a new viewed location or pushed daily data, from
 * Load until UnLoad. Each item formats all its display strings once, in its constructor, and has
 * separate day and night part models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;

namespace SELREFEN.Win7.UI.Controls.Daily
{
	public class DailyViewModel : BaseViewModel
	{
		#region Fields
		/// <summary>
		/// Holds the items at positions 0 to 4, the first five days; the same instance is cleared
		/// and refilled on each rebuild and is never replaced.
		/// </summary>
		public ObservableCollection<DailyViewModelItem> PageOneItems;
		/// <summary>
		/// Holds the items from position 5 on, so with a ten-day forecast this is days six to ten.
		/// </summary>
		public ObservableCollection<DailyViewModelItem> PageTwoItems;
		#endregion

		#region Constructor
		public DailyViewModel()
		{
			PageOneItems = new ObservableCollection<DailyViewModelItem>();
			PageTwoItems = new ObservableCollection<DailyViewModelItem>();			
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Both handlers are registered before the first fetch starts, so a location change or
		/// pushed data that arrives while requests are pending still reaches this model; the beacon
		/// is sent on every Load.
		/// </summary>
		public override void Load()
		{
			// get current view loc
			var loc = AppServices.Locations.CurrentViewLocation;

			// listen for view loc updates
			Messenger.Register<ViewLocationUpdated>(OnViewLocUpdated);
			Messenger.Register<DailyUpdated>(OnDailyUpdated);

			AppServices.Metrics.SendBeacon(BeaconType.WeatherFiveDay);

			Init(loc);

			base.Load();
		}

		/// <summary>
		/// Unregisters the same two handlers that Load registered; after this, messages no longer
		/// trigger rebuilds.
		/// </summary>
		public override void UnLoad()
		{
			Messenger.UnRegister<ViewLocationUpdated>(OnViewLocUpdated);
			Messenger.UnRegister<DailyUpdated>(OnDailyUpdated);

			base.UnLoad();
		}
		#endregion

		#region Event Callbacks
		private void OnDailyUpdated(DailyUpdated msg)
		{
			// Pushed data for any location other than the viewed one is ignored.
			if (msg.IsViewingLocation)
			{
				Init(msg.Daily, msg.Climo, msg.SunRiseSet, msg.Moon);
			}
		}

		private void OnViewLocUpdated(ViewLocationUpdated msg)
		{
			Init(msg.CurrentViewLocation);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Runs the four requests one after another, then rebuilds both pages with the same ten-day
		/// span, unless another location is viewed by then.
		/// </summary>
		private async void Init(Location loc)
		{
			// get the service providers
			var dailyProvider = new DailyProvider();
			var obsProvider = new ObservationProvider();

			var daily = await dailyProvider.GetDailyForecast(loc, 10, AppServices.Settings.LocalSettings.Units);
			var climo = await dailyProvider.GetDailyClimo(loc, 0, 10, AppServices.Settings.LocalSettings.Units);
			var sun = await obsProvider.GetSunRiseSet(loc, 10);
			var moon = await obsProvider.GetMoonPhase(loc, 10);

			// The awaits can span a location change, so results for a location no longer viewed
			// are dropped rather than overwriting the newer pages; object.Equals also counts two
			// null locations as equal.
			if (!object.Equals(loc, AppServices.Locations.CurrentViewLocation))
				return;
			Init(daily, climo, sun, moon);
		}

		/// <summary>
		/// Rebuilds both pages from data already fetched; climo, sun and moon may each be null,
		/// which leaves the matching details unset, but daily must not be null because Take is
		/// called on it.
		/// </summary>
		private void Init(IEnumerable<DailyForecast> daily, DailyClimoCollection climo, SunRiseSetCollection sun, MoonPhaseCollection moon)
		{
			PageOneItems.Clear();
			PageTwoItems.Clear();
			var cnt = 0;

			// Only the first ten days are used; fewer days leave page two short or empty.
			foreach (var day in daily.Take(10))
			{
				DailyClimo dayClimo = null;
				// Matches on month and day only, ignoring the year, and takes the first hit; a
				// forecast day with no date never matches, so its climo stays null.
				if (climo != null)
					dayClimo = climo.FirstOrDefault(o => day.ValidDate != null && o.ValidDate != null && o.ValidDate.Value.Month == day.ValidDate.Value.Month && o.ValidDate.Value.Day == day.ValidDate.Value.Day);

				SunRiseSet daySun = null;
				// Sun and moon entries are tied to a day by the date of their rise time, so an
				// entry with no rise time cannot match.
				if (sun != null)
					daySun = sun.FirstOrDefault(o => day.ValidDate != null && o.Rise != null && o.Rise.Value.Month == day.ValidDate.Value.Month && o.Rise.Value.Day == day.ValidDate.Value.Day);

				MoonPhase dayMoon = null;
				if (moon != null)
					dayMoon = moon.FirstOrDefault(o => day.ValidDate != null && o.Rise != null && o.Rise.Value.Month == day.ValidDate.Value.Month && o.Rise.Value.Day == day.ValidDate.Value.Day);

				var dayItem = new DailyViewModelItem(day, dayClimo, daySun, dayMoon) { Position = cnt };

				// When the date is the local current date, this replaces the "dddd d" title set by
				// the item constructor.
				if (day.ValidDate != null && day.ValidDate.Value.Date == DateTime.Now.Date)			
					dayItem.Title = "Today";				

				// Positions 0 to 4 go to page one; for example, ten days give five items per page,
				// and seven days give five and two.
				if (cnt <= 4)
					PageOneItems.Add(dayItem);
				else
					PageTwoItems.Add(dayItem);

				cnt++;	
			}
		}		
		#endregion
	}

	/// <summary>
	/// Formats one forecast day for display; all strings are computed once in the constructor, and
	/// d and d.MergedWx are dereferenced without null checks.
	/// </summary>
	public class DailyViewModelItem : BaseViewModel
	{
		#region Constructor
		public DailyViewModelItem(DailyForecast d, DailyClimo c, SunRiseSet s, MoonPhase m)
		{
			// Uses the current culture, so for example a Tuesday the 5th becomes "Tuesday 5"; a
			// day with no date gets an empty title.
			Title = d.ValidDate == null ? "" : d.ValidDate.Value.ToString("dddd d");
			IconPath = string.Format("/SELREFEN.Win7.UI;component/Assets/WxIcons/{0}.png", d.MergedWx.IconCode);
			HighTemp = d.MaxTemp == null ? "n/a" : string.Format("{0}°", d.MaxTemp);
			LowTemp = string.Format("{0}°", d.MinTemp);
			Precip = string.Format("{0}%", d.MergedWx.Pop);
			Phrase = d.MergedWx.Phrase;
			SkyDescription = d.MergedWx.Narrative == null ? "" : d.MergedWx.Narrative.NarrativeText;

			// Both halves receive the same climo, sun and moon data for the whole day.
			Day = new DailyDayPartViewModel(d.DayWx, c, s, m) { Title = d.ValidDate == null ? "" : d.ValidDate.Value.ToString("dddd") };
			Night = new DailyDayPartViewModel(d.NightWx, c, s, m) { Title = d.ValidDate == null ? "" : d.ValidDate.Value.ToString("dddd") + " Night" };

			// This is the same date check the page builder uses for the item's Title; here it
			// renames the two halves.
			if (d.ValidDate != null && d.ValidDate.Value.Date == DateTime.Now.Date)
			{
				Day.Title = "Today";
				Night.Title = "Tonight";
			}
		}
		#endregion

		#region Properties
		public string Title { get; set; }
		public string IconPath { get; set; }
		public string HighTemp { get; set; }
		public string LowTemp { get; set; }
		public string Precip { get; set; }
		public string Phrase { get; set; }
		public string SkyDescription { get; set; }
		public DailyDayPartViewModel Day { get; set; }
		public DailyDayPartViewModel Night { get; set; }
		/// <summary>
		/// This is the zero-based index in the full day list, not within a page, so page two starts
		/// at 5.
		/// </summary>
		public int Position { get; set; }
		#endregion
	}

	/// <summary>
	/// Formats one half of a day; each of the four inputs may be null, which leaves its group of
	/// string properties null and WindDirection at 0.
	/// </summary>
	public class DailyDayPartViewModel : BaseViewModel
	{
		public DailyDayPartViewModel(DailyForecast.DayPart d, DailyClimo c, SunRiseSet s, MoonPhase m)
		{
			// forecast
			if (d != null)
			{
				IconPath = string.Format("/SELREFEN.Win7.UI;component/Assets/WxIcons/{0}.png", d.IconCode);
				Phrase = d.Phrase;
				Precip = string.Format("{0}%", d.Pop);

				// Only English units show mph; any other unit system shows kmh.
				var unitShort = AppServices.Settings.LocalSettings.Units == UnitSystem.English ? "mph" : "kmh";
				WindSpeed = string.Format("{0} {1} {2}", d.Wind.DirectionString, d.Wind.Speed, unitShort);

				Humidity = d.Humidity == null ? "n/a" : string.Format("{0}%", d.Humidity.Value);

				WindDirection = d.Wind.WindDirectionAngle;
			}

			// sunrise / sunset
			if (s != null)
			{
				SunRise = s.Rise == null ? "n/a" : s.Rise.Value.ToString("h:mm tt");
				SunSet = s.Set == null ? "n/a" : s.Set.Value.ToString("h:mm tt");
				// Lifted subtraction gives null if either time is null, so DayLight becomes n/a;
				// for example, a rise at 6:30 AM and a set at 7:45 PM give 13H 15M.
				var time = s.Set - s.Rise;
				DayLight = time == null ? "n/a" : string.Format("{0}H {1}M", time.Value.Hours, time.Value.Minutes);
			}

			// climo
			if (c != null)
			{
				AvgHigh = string.Format("{0}°", c.AvgHighTemp);
				AvgLow = string.Format("{0}°", c.AvgLoTemp);
				RecHigh = c.FormattedRecordHigh;
				RecLow = c.FormattedRecordLow;
			}

			if (m != null)
			{
				Moon = m.Phrase;
				MoonRise = m.Rise == null ? "n/a" : m.Rise.Value.ToString("h:mm tt");
				MoonSet = m.Set == null ? "n/a" : m.Set.Value.ToString("h:mm tt");
			}
		}

		#region Properties
		public string IconPath { get; set; }
		public string Title { get; set; }
		public string Phrase { get; set; }
		public string Precip { get; set; }
		public string WindSpeed { get; set; }
		public string Humidity { get; set; }
		public string SunRise { get; set; }
		public string SunSet { get; set; }
		public string DayLight { get; set; }
		public string AvgHigh { get; set; }
		public string RecHigh { get; set; }
		public string MoonRise { get; set; }
		public string MoonSet { get; set; }
		public string Moon { get; set; }
		public string AvgLow { get; set; }
		public string RecLow { get; set; }
		public double WindDirection { get; set; }
		#endregion
	}
}
