/*
 * Fetches hourly forecasts for a location as XML, turns each forecast element into an
 * HourlyForecast and converts the results to the requested units. The standard path downloads one
 * feed and also groups the hours by calendar day. The HiRad path downloads two feeds and merges
 * them into one time-ordered list. Both public methods catch every exception and return empty
 * collections instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Weather;
using System.Threading.Tasks;
namespace SELREFEN.Win7.Services.Weather
{
  /// <summary>
  /// Relies on the base class for Configuration, DownloadString and the Parse helpers that read XML
  /// elements into typed values.
  /// </summary>
  public class HourlyProvider : AbstractDataProvider
  {
    // HOURLY

public async Task<Tuple<HourlyForecastCollection , HourlyForecastByDayCollection>> GetHourlyForecast(Location location, int hours, UnitSystem units)
			{
				System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
				// The feed segment "hf" selects the standard hourly feed, and the locale is the
				// two-letter code of the current UI language.
				string url = string.Format("{0}{1}/{2}.xml?key={3}&hours={4}&locale={5}", this.Configuration.DS2ServerAddress, "hf", location.Key, this.Configuration.DS2ApiKey, hours, currentCulture.TwoLetterISOLanguageName);

				try
				{
					var xmlStr = await this.DownloadString(new Uri(url)).ConfigureAwait(false);
					var doc = XDocument.Parse(xmlStr);
					var hfc = BuildHourlyForecast(doc, false, location.TZ);
          // Units are switched before grouping, so the grouped result is built from the already
          // converted collection.
          hfc.SwitchScale(units);
          var hfbdc = GroupByDay(hfc);
					return new Tuple<HourlyForecastCollection, HourlyForecastByDayCollection>(hfc, hfbdc);
				}
				catch
				{
          // On any failure, such as a download error or malformed XML, RemoveKey is called with
          // this url and the caller gets two empty collections.
          CacheUtil.RemoveKey(url);
          return new Tuple<HourlyForecastCollection, HourlyForecastByDayCollection>(new HourlyForecastCollection(), new HourlyForecastByDayCollection());
				}
			}

    // HOURLY HIRAD
    public async Task<HourlyForecastCollection> GetHiRadHourlyForecast(Location location, int hours, UnitSystem units)
    {
      System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
      string radUrl = string.Format("{0}{1}/{2}.xml?key={3}&hours={4}&locale={5}", this.Configuration.DS2ServerAddress, "hf_hirad", location.Key, this.Configuration.DS2ApiKey, hours, currentCulture.TwoLetterISOLanguageName);
      // Built from the same parameters as radUrl except for the feed segment, so both feeds cover
      // the same location, hour count and locale.
      string nonRadUrl = string.Format("{0}{1}/{2}.xml?key={3}&hours={4}&locale={5}", this.Configuration.DS2ServerAddress, "hf", location.Key, this.Configuration.DS2ApiKey, hours, currentCulture.TwoLetterISOLanguageName);

      try
      {
        var radXmlStr = await this.DownloadString(new Uri(radUrl)).ConfigureAwait(false);
        var radDoc = XDocument.Parse(radXmlStr);
        var hfcRadar = BuildHourlyForecast(radDoc, true, location.TZ);
        hfcRadar.SwitchScale(units);

        // get the hourly for less than 49 hours
        var nonRadXmlStr = await this.DownloadString(new Uri(nonRadUrl)).ConfigureAwait(false);
        var nonRadDoc = XDocument.Parse(nonRadXmlStr);
        var hfcNonRad = BuildHourlyForecast(nonRadDoc, false, location.TZ);
        hfcNonRad.SwitchScale(units);

        // If either download or parse fails, control goes to the catch block and the HiRad data
        // already built is discarded too.
        return HourlyProvider.MergeForecasts(hfcRadar, hfcNonRad);
      }
      catch
      {
        // Both urls are passed to RemoveKey, whichever download failed.
        CacheUtil.RemoveKey(radUrl);
        CacheUtil.RemoveKey(nonRadUrl);
        return new HourlyForecastCollection();
      }

    }

    private HourlyForecastCollection BuildHourlyForecast(XDocument doc, bool useHiRad, double offset)
    {
      var elementName = useHiRad ? "hiRadforecast" : "hourlyforecast";
      var hfc = doc.Descendants(elementName).Select(xml =>
          {
            var hf = new HourlyForecast();
            // LocalTime is the moment of parsing, not the forecast time: the offset, taken from
            // location.TZ, is added to UTC now. For example, an offset of -5 at 15:00 UTC gives
            // 10:00.
            hf.LocalTime = DateTime.Now.ToUniversalTime().AddHours(offset);
            // Falls back to the dateTime element when validDate yields null, so either element
            // name can supply the forecast time.
            hf.Date = AbstractDataProvider.ParseEpochDateGMTToLocalOffset(xml.Element("validDate"), offset) ?? AbstractDataProvider.ParseEpochDateGMTToLocalOffset(xml.Element("dateTime"), offset);
            hf.DewPoint = AbstractDataProvider.ParseInt(xml.Element("dew"));
            hf.FeelsLike = AbstractDataProvider.ParseInt(xml.Element("feelsLike"));
            hf.Humidity = AbstractDataProvider.ParseInt(xml.Element("humid"));
            hf.IconCode = AbstractDataProvider.ParseInt(xml.Element("icon"));
            hf.Key = AbstractDataProvider.ParseString(xml.Attribute("key"));
            hf.POP = AbstractDataProvider.ParseInt(xml.Element("pop"));
            hf.Severity = AbstractDataProvider.ParseInt(xml.Element("severity"));
            hf.SnowRate = AbstractDataProvider.ParseDouble(xml.Element("snowRate"));
            hf.Temp = AbstractDataProvider.ParseInt(xml.Element("temp"));
            // Uses wDesc when text yields null.
            hf.Text = AbstractDataProvider.ParseString(xml.Element("text")) ?? AbstractDataProvider.ParseString(xml.Element("wDesc"));
            hf.UV = new UVIndex() { Index = AbstractDataProvider.ParseInt(xml.Element("uv")), Text = AbstractDataProvider.ParseString(xml.Element("uvText")) };
            hf.Wind = new Wind()
            {
                DirectionString = AbstractDataProvider.ParseString(xml.Element("wDirText")),
                Speed = AbstractDataProvider.ParseInt(xml.Element("wSpeed")),
                DirectionCode = AbstractDataProvider.ParseString(xml.Element("wDir"))
            };
            hf.PrecipRate = AbstractDataProvider.ParseDouble(xml.Element("precipRate"));
            hf.WxClass = AbstractDataProvider.ParseEnum<WeatherClass>(xml.Element("class"));
            return hf;
          });

      // Select is lazy, so the lambda above runs only when the collection constructor enumerates
      // it.
      return new HourlyForecastCollection(hfc);
    }

    private static HourlyForecastCollection MergeForecasts(HourlyForecastCollection hiradOnly, IEnumerable<HourlyForecast> nonHiradOnly)
    {
      var collection = new HourlyForecastCollection();

      // we know that the non-hirad ones are going to be hourly,
      // but we need to grab the items from 0-48 hours
      foreach (var item in nonHiradOnly)
      {
        collection.Add(item);
      }

      // now we get the elements from HiRAD that are
      // 1 - not on the hour (minutes != 0)
      foreach (var item in hiradOnly)
      {
        // HiRad items with no Date are never added.
        if (item.Date != null)
        {
          // Whole-hour HiRad entries are skipped because the standard feed already supplies those
          // hours. For example, 10:00, 10:15 and 10:30 contribute only 10:15 and 10:30.
          if (item.Date.Value.Minute != 0)
            collection.Add(item);
        }
      }


      // Interleaves the sub-hourly HiRad entries between the hourly ones. Entries with a null Date
      // from the standard feed sort first.
      return new HourlyForecastCollection(collection.OrderBy(o => o.Date));
    }

    // HOURLY BY DAY
    private static HourlyForecastByDayCollection GroupByDay(IEnumerable<HourlyForecast> hfc)
    {
      // Keys on the calendar date of each forecast. A null Date becomes DateTime.MinValue, so such
      // items share one group. Groups keep the order of their first appearance.
      var collection = hfc.GroupBy(hf => hf.Date.GetValueOrDefault().Date).Select(grp => new HourlyForecastByDay() { Date = grp.Key, HourlyForecastCollection = new HourlyForecastCollection(grp.ToArray()) });
      return new HourlyForecastByDayCollection(collection);
    }

  }
}
