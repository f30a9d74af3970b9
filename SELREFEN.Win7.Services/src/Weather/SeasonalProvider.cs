/*
 * Downloads seasonal XML feeds and turns each into a model collection: beauty tips from a URL held
 * in the server settings, and weather indexes and flu activity from a location-keyed endpoint on
 * the DS2 server. Each public method builds a URI, fetches the text through the inherited
 * DownloadString, parses it with XDocument and passes it to a private builder. Any exception
 * raised inside the try, whether in download, parsing or building, removes that same URI string
 * from CacheUtil and returns an empty collection instead of failing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Services.Weather
{
  public class SeasonalProvider : AbstractDataProvider
  {
    /// <summary>
    /// Tips are chosen by comparing each season element's name attribute with season.ToString(), so
    /// the attribute must spell the enum name exactly, including case.
    /// </summary>
    public async Task<BeautyTips> GetBeautyTips(Season season)
    {
      string cfg = AppServices.Settings.ServerSettings.BeautyTipConfig;
      try
      {
        var xmlCfg = await DownloadString(new Uri(cfg)).ConfigureAwait(false);
        XDocument doc = XDocument.Parse(xmlCfg);
        return BuildBeautyTipsCollection(doc, season);
      }
      catch (Exception)
      {
        //Remove "dirty" data from caching layer
        CacheUtil.RemoveKey(cfg);

        return new BeautyTips();
      }
    }

    private BeautyTips BuildBeautyTipsCollection(XDocument doc, Season season)
    {
      // The query is lazy and runs in the foreach below. A season element with no name attribute
      // throws here, which falls to the caller's catch and yields empty tips. If several season
      // elements match, their tips are concatenated.
      var beautyTipsIndexes = doc.Descendants("season").Where((XElement i) =>
      {
        return i.Attribute("name").Value == season.ToString();
      }).Select(xml => xml).Descendants("tip");

      TipsCollection tips = new TipsCollection();

      foreach (var s in beautyTipsIndexes)
      {
        Tip tip = new Tip();
        // A missing or non-numeric number attribute makes Int32.Parse throw, giving the same empty
        // fallback.
        tip.Number = Int32.Parse(s.Attribute("number").Value);
        tip.Text = s.Attribute("text").Value;
        tips.Add(tip);
      }

      BeautyTips beauty = new BeautyTips();
      beauty.Season = season;
      beauty.Tips = tips;
      return beauty;
    }

    public async Task<WxIndexCollection> GetIndexCollection(Location location, WxIndexType indexType)
    {
      // No slash is added after the server address, so it must end with one. An index type Xyz is
      // sent as indexType=xyz.
      string uri = string.Format("{0}idx/{1}.xml?key={2}&indexType={3}",
                                   Configuration.DS2ServerAddress,
                                   location.Key,
                                   Configuration.DS2ApiKey,
                                   indexType.ToString().ToLower());
      try
      {
        var xmlCfg = await DownloadString(new Uri(uri)).ConfigureAwait(false);

        XDocument doc = XDocument.Parse(xmlCfg);

        return BuildIndexCollection(doc, location.TZ);
      }
      catch (Exception)
      {
        //Remove "dirty" data from caching layer
        CacheUtil.RemoveKey(uri);

        return new WxIndexCollection();
      }
    }

    /// <summary>
    /// offset is the location's TZ value, used to shift the GMT epoch timestamps in the feed to
    /// local time.
    /// </summary>
    private WxIndexCollection BuildIndexCollection(XDocument doc, double offset)
    {
      // Only day elements under an indexItem that itself sits inside another indexItem are read.
      // The Select is deferred until AddRange runs it.
      var forecastDayTimes = doc.Descendants("indexItem").
                               Descendants("indexItem").
                               Descendants("day").Select(
                               xml => new WxIndex()
                               {
                                 DateAndTime = ParseEpochDateGMTToLocalOffset(xml.Element("dateTime"), offset),
                                 Description = ParseString(xml.Element("description")),
                                 DayPart = DayPart.Day,
                                 Duration = ParseInt(xml.Element("idxDuration")),
                                 IndexType = ParseEnum<WxIndexType>(xml.Element("indexType")),
                                 Value = ParseInt(xml.Element("value")),

                               }
                               );

      var forecastNightTimes = doc.Descendants("indexItem").
                               Descendants("indexItem").
                               Descendants("night").Select(
                               xml => new WxIndex()
                               {
                                 DateAndTime = ParseEpochDateGMTToLocalOffset(xml.Element("dateTime"), offset),
                                 Description = ParseString(xml.Element("description")),
                                 DayPart = DayPart.Night,
                                 Duration = ParseInt(xml.Element("idxDuration")),
                                 IndexType = ParseEnum<WxIndexType>(xml.Element("indexType")),
                                 Value = ParseInt(xml.Element("value")),

                               }
                               );
      WxIndexCollection indexes = new WxIndexCollection();
      indexes.AddRange(forecastDayTimes);
      indexes.AddRange(forecastNightTimes);
      // Day entries are added before night ones, and OrderBy is stable, so a day and a night entry
      // with the same DateAndTime keep day first.
      var ordered = indexes.OrderBy(o => o.DateAndTime);

      return new WxIndexCollection(ordered);
    }

    public async Task<FluActivityCollection> GetFluActivityCollection(Location location)
    {
      string uri = string.Format("{0}flu/{1}.xml?key={2}",
                                   Configuration.DS2ServerAddress,
                                   location.Key,
                                   Configuration.DS2ApiKey);
      try
      {
        var xmlCfg = await DownloadString(new Uri(uri)).ConfigureAwait(false);

        XDocument doc = XDocument.Parse(xmlCfg);

        return BuildFluActivityCollection(doc, location.TZ);
      }
      catch (Exception)
      {
        //Remove "dirty" data from caching layer
        CacheUtil.RemoveKey(uri);

        return new FluActivityCollection();
      }
    }

    private FluActivityCollection BuildFluActivityCollection(XDocument doc, double offset)
    {
      // Every fluActivity element at any depth becomes one entry, converted with the same time
      // offset as the index feed.
      var fluActivities = doc.Descendants("fluActivity").Select(
                               xml => new FluActivity()
                               {

                                 WxClass = ParseEnum<WeatherClass>(xml.Element("class")),
                                 State = ParseString(xml.Element("state")),
                                 DateAndTime = ParseEpochDateGMTToLocalOffset(xml.Element("dateTime"), offset),
                                 Description = ParseString(xml.Element("desc"))
                               }
                               );
      // The lazy Select is only evaluated here, so any parsing exception is raised inside
      // GetFluActivityCollection's try and ends in an empty collection.
      return new FluActivityCollection(fluActivities);
    }
  }
}
