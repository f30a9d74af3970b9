using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Models.Location;
using System.Globalization;

namespace SELREFEN.Win7.Services.Weather
{
	/// <summary>
	/// An Api provider that exposes DailyForecast and PastDaily methods that
	/// query SELREFEN api's and return dsto concrete Model types.
	/// </summary>
	public class DailyProvider : AbstractDataProvider
	{
		/// <summary>
		/// Calls the appropriate api endpoing given a Location object to retrieve
		/// a 15 day forecast.
		/// </summary>
		public async Task<DailyForecastCollection> GetDailyForecast(Location location, int days, UnitSystem units)
		{
			//Get indices for days
			string dayIndices = null;
			var currentLanguage = CultureInfo.CurrentUICulture;
			// Day indices form a comma list starting at zero, e.g. days 3 gives "0,1,2"; days 0 or
			// less leaves the value null and the parameter empty.
			for (int i = 0; i <= days - 1; i++)
			{
				if (dayIndices == null)
				{
					dayIndices = string.Format("{0}", i);
				}
				else
				{
					dayIndices = string.Format("{0},{1}", dayIndices, i);
				}
			}
			// The forecast locale is only the two-letter language code of the UI culture, while
			// narratives use GetNarrativeCultureName.
			string endpoint = string.Format("{0}df/{1}.xml?key={2}&day={3}&locale={4}",
				Configuration.DS2ServerAddress, location.Key, Configuration.DS2ApiKey, dayIndices, currentLanguage.TwoLetterISOLanguageName);
			try
			{
				var str = await DownloadString(new Uri(endpoint)).ConfigureAwait(false);

				var doc = XDocument.Parse(str);
				var model = BuildDailyForecast(doc, location.TZ);
				if (model != null)
				{
					// Scale switching runs only after parsing succeeds; any exception lands in the
					// catch.
					model.SwitchScale(units);
				}
				//Merge Narratives
				var narrs = await GetNarrativeForecast(location, days).ConfigureAwait(false);
				MergeDailyNarratives(model, narrs);


				return model;
			}
			catch (Exception)
			{
				// Removing the cached entry for this exact URL keeps a failed reply from being
				// served again on the next call.
				CacheUtil.RemoveKey(endpoint);
				// Callers get an empty collection rather than an exception on any failure.
				return new DailyForecastCollection();
			}
		}
		/// <summary>
		/// Merges any links in a set of DailyForecasts with the NarrativeForecasts with matching dates
		/// </summary>
		/// <param name="daily"></param>
		/// <param name="narr"></param>
		private void MergeDailyNarratives(IEnumerable<DailyForecast> daily, NarrativeForecastCollection narr)
		{
			foreach (var o in daily)
			{
				// A forecast day matches every narrative whose date falls on the same calendar
				// day, with time of day ignored; entries without a date never match.
				var matches = narr.Where(narrative => o.ValidDate != null && narrative.Date != null && o.ValidDate != null && narrative.Date.Value.Date == o.ValidDate.Value.Date);
				if (matches != null)
				{
					// Matches keep the reply's order, so the first is treated as the day narrative
					// and the second as the night narrative.
					var matchArr = matches.ToArray();
					if (o.DayWx != null && matchArr.Any())
						o.DayWx.Narrative = matchArr[0];
					if (o.NightWx != null && matchArr.Any())
						o.NightWx.Narrative = matchArr.Count() > 1 ? matchArr[1] : matchArr[0];
					//MergedWx still merges while DayWx or NightWx is null
					if (o.MergedWx != null && matchArr.Any())
						o.MergedWx.Narrative = o.DayWx != null && o.DayWx.Narrative != null ? o.DayWx.Narrative : o.NightWx.Narrative;
				}
			}
		}
		/// <summary>
		/// Builds a collection of PastDaily given a Location object form the location service.
		/// </summary>
		public async Task<PastDailyCollection> GetPastDaily(Location location, int daysPast, UnitSystem units)
		{
			// Past observations end yesterday and start daysPast days ago, formatted with the
			// invariant culture so the month/day/two-digit-year order holds on every system
			// locale.
			string endDate = DateTime.Now.AddDays(-1).ToString("MM/dd/yy", CultureInfo.InvariantCulture);
			string pastDate = DateTime.Now.AddDays(daysPast * -1).ToString("MM/dd/yy", CultureInfo.InvariantCulture);
			string endpoint = string.Format("{0}pastdaily/{1}.xml?key={2}&start={3}&end={4}",
				Configuration.DS2ServerAddress, location.Key, Configuration.DS2ApiKey, pastDate, endDate);
			try
			{
				var str = await DownloadString(new Uri(endpoint)).ConfigureAwait(false);
				var doc = XDocument.Parse(str);
				var model = BuildPastDailyForecast(doc, location.TZ);
				model.SwitchScale(units);
				return model;
			}
			catch
			{
				CacheUtil.RemoveKey(endpoint);
				return new PastDailyCollection();
			}
		}
		/// <summary>
		/// Builds a collection of DailyClimo given a Location object from the location service.
		/// </summary>
		public async Task<DailyClimoCollection> GetDailyClimo(Location location, int pastDays, int forecastDays, UnitSystem units)
		{
			// Climatology range runs from pastDays back to the last forecast day; for example,
			// pastDays 5 and forecastDays 15 cover today minus 5 through today plus 14, 20 dates
			// in all.
			DateTime end = DateTime.Now.Date.AddDays(forecastDays - 1);
			DateTime start = DateTime.Now.Date.AddDays(pastDays * -1);
			// Requests go out one calendar year at a time, so a range crossing the new year
			// becomes two requests whose results are appended in year order.
			var dateDict = ParseClimoDates(start, end);
			var model = new DailyClimoCollection();
			try
			{
				foreach (var o in dateDict)
				{
					// Each year's slice goes through the overload below, which already catches its
					// own failures and returns an empty collection.
					var yearClimos = await GetDailyClimo(location, o.Key, o.Value, units).ConfigureAwait(false);
					if (yearClimos != null)
						model.AddRange(yearClimos);
				}
				return model;
			}
			catch
			{
				// No cache key is removed here; each per-year request handles its own cache entry.
				return new DailyClimoCollection();
			}
		}
		/// <summary>
		/// Builds a collection of DailyClimo given a Location object from the location service. This method exists to support
		/// a passthrough of a specific time range.
		/// </summary>
		public async Task<DailyClimoCollection> GetDailyClimo(Location location, DateTime start, DateTime end, UnitSystem units)
		{
			// Both bounds are sent as whole seconds since the Unix epoch, taken from the date part
			// after conversion to universal time, so the local offset shifts the value away from
			// UTC midnight.
			var endSinceEpoch = new TimeSpan(end.Date.ToUniversalTime().Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks);
			var startSinceEpoch = new TimeSpan(start.Date.ToUniversalTime().Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks);
			string endpoint = string.Format("{0}avg/{1}.xml?key={2}&start={3}&end={4}&type=daily",
				Configuration.DS2ServerAddress, location.Key, Configuration.DS2ApiKey, (int)startSinceEpoch.TotalSeconds, (int)endSinceEpoch.TotalSeconds);
			try
			{
				var str = await DownloadString(new Uri(endpoint)).ConfigureAwait(false);
				var doc = XDocument.Parse(str);
				var model = BuildDailyClimoForecast(doc);
				model.SwitchScale(units);
				return model;
			}
			catch
			{
				CacheUtil.RemoveKey(endpoint);
				return new DailyClimoCollection();
			}
		}
		/// <summary>
		/// Private helper method to split a a start to end date range into
		/// collection of javelin friendly pairs, with the first date being in the same
		/// calendar year and the second date being the last date in the same year.
		/// </summary>
		private Dictionary<DateTime, DateTime> ParseClimoDates(DateTime start, DateTime end)
		{
			var dateDict = new Dictionary<DateTime, DateTime>();
			var years = new List<int>();
			var dates = new List<DateTime>();
			// Every date in the range is listed so that the first and last date of each year can
			// be picked out below; an end before the start yields no dates and an empty
			// dictionary.
			for (DateTime date = start; date <= end; date = date.AddDays(1))
			{
				dates.Add(date);
				if (!years.Contains(date.Year))
				{
					years.Add(date.Year);
				}
			}
			foreach (var yr in years)
			{
				// Dates are added in ascending order, so First and Last give the earliest and
				// latest day of that year inside the range, e.g. Dec 28 to Dec 31 and then Jan 1
				// to Jan 3.
				var firstDate = dates.First(o => o.Year == yr);
				var lastDate = dates.Last(o => o.Year == yr);
				// Keys are the first date of each distinct year, so they never repeat and Add
				// cannot throw here.
				dateDict.Add(firstDate, lastDate);
			}
			return dateDict;
		}
		/// <summary>
		/// Builds a full or partial NarrativeForecast collection.
		/// </summary>
		public async Task<NarrativeForecastCollection> GetNarrativeForecast(Location location, int days)
		{
			//Get indices for days
			string dayIndices = null;
			var currentLanguage = CultureInfo.CurrentUICulture;
			for (int i = 0; i <= days - 1; i++)
			{
				if (dayIndices == null)
				{
					dayIndices = string.Format("{0}", i);
				}
				else
				{
					dayIndices = string.Format("{0},{1}", dayIndices, i);
				}
			}

			// Narrative endpoint shares the day-index format of the forecast endpoint so indices
			// refer to the same days.
			string endpoint = string.Format("{0}dn/{1}.xml?key={2}&day={3}&locale={4}",
				Configuration.DS2ServerAddress, location.Key, Configuration.DS2ApiKey, dayIndices, GetNarrativeCultureName(currentLanguage));
			try
			{
				var str = await DownloadString(new Uri(endpoint)).ConfigureAwait(false);
				var doc = XDocument.Parse(str);
				return BuildNarrativeForecast(doc, location.TZ);
			}
			catch
			{
				CacheUtil.RemoveKey(endpoint);
				return new NarrativeForecastCollection();
			}
		}
		/// <summary>
		/// Builds a narrative forecast with no timezone offset.
		/// </summary>
		public async Task<NarrativeForecastCollection> GetNarrativeForecast(string key, int days)
		{
			//Get indices for days
			string dayIndices = null;
			var currentLanguage = CultureInfo.CurrentUICulture;
			for (int i = 0; i <= days - 1; i++)
			{
				if (dayIndices == null)
				{
					dayIndices = string.Format("{0}", i);
				}
				else
				{
					dayIndices = string.Format("{0},{1}", dayIndices, i);
				}
			}

			string endpoint = string.Format("{0}dn/{1}.xml?key={2}&day={3}&locale={4}",
				Configuration.DS2ServerAddress, key, Configuration.DS2ApiKey, dayIndices, GetNarrativeCultureName(currentLanguage));
			try
			{
				var str = await DownloadString(new Uri(endpoint)).ConfigureAwait(false);
				var doc = XDocument.Parse(str);
				// A zero offset leaves narrative dates in GMT, since no location time zone is
				// known from a key alone.
				return BuildNarrativeForecast(doc, 0);
			}
			catch (Exception)
			{
				CacheUtil.RemoveKey(endpoint);
				return new NarrativeForecastCollection();
			}
		}
		/// <summary>
		/// Private helper method that builds a DailyForecast collection by parsing a XDocument object.
		/// </summary>
		private DailyForecastCollection BuildDailyForecast(XDocument doc, double offset)
		{
			// Each forecast element becomes one DailyForecast; missing child elements are handed
			// to the Parse helpers as null.
			var models = doc.Descendants("forecast").Select(xml => new DailyForecast
			{
				WxClass = ParseEnum<WeatherClass>(xml.Element("class")),
				ValidDate = ParseEpochDateGMTToLocalOffset(xml.Element("validDate"), offset),
				MaxTemp = ParseInt(xml.Element("maxTemp")),
				MinTemp = ParseInt(xml.Element("minTemp")),
				Key = ParseString(xml.Attribute("key")),

				DayWx = ParseDayWx(xml),
				NightWx = ParseNightWx(xml),
				MergedWx = ParseMergedWx(xml),
			});
			return new DailyForecastCollection(models);
		}
		/// <summary>
		/// Parses the day node in XDocument model.
		/// </summary>
		private DailyForecast.DayPart ParseDayWx(XElement forecast)
		{
			// Descendants searches the whole forecast subtree and only the first day element is
			// used; no day element yields a null DayPart.
			return forecast.Descendants("day").Select(day => new DailyForecast.DayPart
			{
				Humidity = ParseInt(day.Element("humid")),
				IconCode = ParseInt(day.Element("icon")),
				Phrase = ParseString(day.Element("phrase")),
				Pop = ParseInt(day.Element("pop")),
				UV = ParseInt(day.Element("uv")),
				Wind = new Wind
				{
					DirectionCode = ParseString(day.Element("wDir")),
					DirectionString = ParseString(day.Element("wDirText")),
					Speed = ParseInt(day.Element("wSpeed")),
				}
			}).FirstOrDefault();
		}
		/// <summary>
		/// Parses the night node in XDocument model.
		/// </summary>
		private DailyForecast.DayPart ParseNightWx(XElement forecast)
		{
			// Same layout as the day part; only the first night element is read and its absence
			// gives null.
			return forecast.Descendants("night").Select(day => new DailyForecast.DayPart
			{
				Humidity = ParseInt(day.Element("humid")),
				IconCode = ParseInt(day.Element("icon")),
				Phrase = ParseString(day.Element("phrase")),
				Pop = ParseInt(day.Element("pop")),
				UV = ParseInt(day.Element("uv")),
				Wind = new Wind
				{
					DirectionCode = ParseString(day.Element("wDir")),
					DirectionString = ParseString(day.Element("wDirText")),
					Speed = ParseInt(day.Element("wSpeed")),
				}
			}).FirstOrDefault();
		}
		/// <summary>
		/// Parses the day node in XDocument model and, if day has not weather, it parses the night node. This has been made to support the explicit
		/// case for 12 hour merged forecasts that correspond to DaypartName.
		/// </summary>
		private DailyForecast.DayPart ParseMergedWx(XElement forecast)
		{
			// When a forecast has no day element, the night element stands in, so the merged part
			// is null only when both are missing.
			var hasDay = forecast.Descendants("day").Any();
			var d = hasDay ? forecast.Descendants("day") : forecast.Descendants("night");
			return d.Select(day => new DailyForecast.DayPart
			{
				Humidity = ParseInt(day.Element("humid")),
				IconCode = ParseInt(day.Element("icon")),
				Phrase = ParseString(day.Element("phrase")),
				Pop = ParseInt(day.Element("pop")),
				UV = ParseInt(day.Element("uv")),
				Wind = new Wind
				{
					DirectionCode = ParseString(day.Element("wDir")),
					DirectionString = ParseString(day.Element("wDirText")),
					Speed = ParseInt(day.Element("wSpeed")),
				}
			}).FirstOrDefault();
		}
		/// <summary>
		/// Helper method that builds a pastDailyCollection given a XDocument model.
		/// </summary>
		private PastDailyCollection BuildPastDailyForecast(XDocument doc, double offset)
		{
			var models = doc.Descendants("daily").Select(xml => new PastDaily
			{
				HighTemp = ParseInt(xml.Element("hi")),
				IconCode = ParseInt(xml.Element("icon")),
				LowTemp = ParseInt(xml.Element("low")),
				Precip = ParseDouble(xml.Element("precip")) < 0.00000001 && ParseDouble(xml.Element("precip")) != null ? 0 : ParseDouble(xml.Element("precip")),
				Reported = ParseEpochToGMT(xml.Attribute("reported")),
				Sunrise = ParseEpochDateGMTToLocalOffset(xml.Descendants("rise").Select(rise => rise).FirstOrDefault(), offset),
				SunSet = ParseEpochDateGMTToLocalOffset(xml.Descendants("set").Select(set => set).FirstOrDefault(), offset),
				WxClass = ParseEnum<WeatherClass>(xml.Element("class")),
			});
			return new PastDailyCollection(models);
		}
		/// <summary>
		/// Helper method that builds a DailyClimoCollection given a XDocument model.
		/// </summary>
		private DailyClimoCollection BuildDailyClimoForecast(XDocument doc)
		{
			var models = doc.Descendants("avgClimate").Select(xml => new DailyClimo
			{
				AvgPrecip = ParseDouble(xml.Element("avgPrecip")),
				AvgTemp = ParseInt(xml.Element("dailyMean")),
				AvgLoTemp = ParseInt(xml.Element("avgLo")),
				AvgHighTemp = ParseInt(xml.Element("avgHi")),
				RecordLoTemp = ParseInt(xml.Element("recordLo")),
				RecordLoYear = ParseInt(xml.Element("recordLoYr")),
				RecordHighTemp = ParseInt(xml.Element("recordHi")),
				RecordHighYear = ParseInt(xml.Element("recordHiYr")),
				ValidDate = ParseEpochDateGMTToDeviceTime(xml.Element("validDate")),
			});
			return new DailyClimoCollection(models);
		}
		/// <summary>
		/// Helper method that builds a NarrativeForecastCollection given a XDocument model.
		/// </summary>
		private NarrativeForecastCollection BuildNarrativeForecast(XDocument doc, double offset)
		{
			var models = doc.Descendants("narrativeForecast").Select(xml => new NarrativeForecast
			{
				Date = ParseEpochDateGMTToLocalOffset(xml.Element("validDate"), offset),
				Daypart = ParseString(xml.Element("dayPart")),
				IconCode = ParseInt(xml.Element("icon")),
				NarrativeText = ParseString(xml.Element("phrase")),
				UvIndex = ParseInt(xml.Element("uv")),

			});
			return new NarrativeForecastCollection(models);
		}
	}
}
