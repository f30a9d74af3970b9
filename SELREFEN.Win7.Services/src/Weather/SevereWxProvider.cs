/*
 * Downloads weather XML feeds and turns them into model collections: GetSevereSummaries fetches
 * three fixed summary feeds in turn, and GetSevereWeather fetches alerts for one location from the
 * configured server. Each response is parsed with XDocument and passed to a static Build method,
 * which projects elements into WeatherSummary or SevereWeather objects through the inherited Parse
 * helpers. Both public methods catch any failure, remove the CacheUtil entries keyed by the
 * addresses they requested, and return an empty collection instead of throwing.
 */
namespace SELREFEN.Win7.Services.Weather
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using System.Threading.Tasks;
    using System.Globalization;

    using SELREFEN.Win7.Models.Location;
    using SELREFEN.Win7.Models.Weather;

    public class SevereWxProvider : AbstractDataProvider
    {
        /// <summary>
        /// The three feeds are read in the order national, tropical, storm watch, and the same
        /// strings are the CacheUtil keys removed on failure.
        /// </summary>
        private const string NationalForecastSummaryUrl = "http://i.media.example/newscenter/forecastsummary/includes/todaysfcstsummary.xml";
        private const string TropicalSummaryUrl = "http://i.media.example/newscenter/tropical/data/tropical_mobile.xml";
        private const string StormWatchSummaryUrl = "http://xml.feeds.example/newscenter/stormwatch/includes/stormwatch_mobile.xml";
        
        /// <summary>
        /// These are only copied onto the matching summary's ImageUrl and are not downloaded here.
        /// </summary>
        private const string TropicalSummaryImgUrl = "http://image.feeds.example/images/sat/tropsat_600x405.jpg";
        private const string StormWatchSummaryImgUrl = "http://i.media.example/images/maps/tropical/map_spectrop06_ltst_6nh_enus_600x405.jpg";
        private const string NationalForecastSummaryImgUrl = "";

        public SevereWxProvider()
        {
            // Sets the inherited Expiration once per instance; both public methods download
            // through the same inherited DownloadString.
            this.Expiration = TimeSpan.FromMinutes(5);
        }

        public async Task<WeatherSummaryCollection> GetSevereSummaries(Location location)
        {
            try
            {
                // The feeds are fetched one after another, not in parallel. A summary is added
                // only when its builder found a root element with a non-empty headline, so the
                // result holds zero to three items in fixed order.
                var summaries = new WeatherSummaryCollection();
                // ConfigureAwait(false) means the continuations are not marshalled back to the
                // caller's synchronization context.
                var ntlFcstRes = await this.DownloadString(new Uri(NationalForecastSummaryUrl)).ConfigureAwait(false);
                var ntlFcstDoc = XDocument.Parse(ntlFcstRes);
                var ntlFcst = BuildNationalFcstSummary(ntlFcstDoc);
                if (ntlFcst != null && ntlFcst.Headline != null && ntlFcst.Headline != "")
                {
                    summaries.Add(ntlFcst);
                }
                var trpcRes = await this.DownloadString(new Uri(TropicalSummaryUrl)).ConfigureAwait(false);
                var trpcDoc = XDocument.Parse(trpcRes);
                var trpcSummary = BuildTropicalSummary(trpcDoc);
                if (trpcSummary != null && trpcSummary.Headline != null && trpcSummary.Headline != "")
                {
                    summaries.Add(trpcSummary);
                }
                var stormRes = await this.DownloadString(new Uri(StormWatchSummaryUrl)).ConfigureAwait(false);
                var stormDoc = XDocument.Parse(stormRes);
                var stormSummary = BuildStormWatchSummary(stormDoc);
                if (stormSummary != null && stormSummary.Headline != null && stormSummary.Headline != "")
                {
                    summaries.Add(stormSummary);
                }
                return summaries;
            }
            catch
            {
                // An exception from any download or parse ends up here and discards summaries
                // already built from earlier feeds. All three keys are removed even when only one
                // feed failed.
                CacheUtil.RemoveKey(NationalForecastSummaryUrl);
                CacheUtil.RemoveKey(TropicalSummaryUrl);
                CacheUtil.RemoveKey(StormWatchSummaryUrl);
                return new WeatherSummaryCollection();
            }
        }

        public async Task<SevereWeatherCollection> GetSevereWeather(Location location)
        {
            var culture = CultureInfo.CurrentUICulture;
            // The server address is joined directly to "svr/", so it must end with a separator.
            // For location key 123 and UI culture en-US, the path is svr/123.xml with details=true
            // and locale=en.
            var url = string.Format("{0}svr/{1}.xml?details={2}&key={3}&locale={4}", this.Configuration.DS2ServerAddress, location.Key, "true", this.Configuration.DS2ApiKey, culture.TwoLetterISOLanguageName);
            try
            {
                var res = await this.DownloadString(new Uri(url)).ConfigureAwait(false);
                var doc = XDocument.Parse(res);
                return BuildSevereWx(doc, location.TZ);
            }
            catch
            {
                // Only this request's key is removed, so cached entries for other locations are
                // kept.
                CacheUtil.RemoveKey(url);
                return new SevereWeatherCollection();
            }
        }

        private static SevereWeatherCollection BuildSevereWx(XDocument doc, double offset)
        {
            // Finds "alert" elements at any depth. The query is lazy, so each alert is parsed only
            // when the collection constructor or later code enumerates it. Five fields come from
            // attributes and the rest from direct child elements.
            var swxes = from xml in doc.Descendants("alert")
                        select new SevereWeather
                        {
                            AreaId = ParseString(xml.Attribute("areaId")),
                            AreaName = ParseString(xml.Element("areaName")),
                            Description = ParseString(xml.Element("description")),
                            EventTrackNo = ParseString(xml.Attribute("etn")),
                            IssueOffice = ParseString(xml.Attribute("issueOffice")),
                            PhenomenaCode = ParseString(xml.Attribute("phenomenaCode")),
                            Severity = ParseInt(xml.Element("severity")),
                            Significance = ParseString(xml.Attribute("significance")),
                            Text = ParseString(xml.Element("text")),
                            TextId = ParseInt(xml.Element("textId")),
                            WxClass = ParseEnum<WeatherClass>(xml.Element("class")),
                            BeginTime = ParseEpochDateGMTToLocalOffset(xml.Element("beginTime"), offset),
                            EndTime = ParseEpochDateGMTToLocalOffset(xml.Element("endTime"), offset),
                        };

            return new SevereWeatherCollection(swxes);
        }

        private static WeatherSummary BuildNationalFcstSummary(XDocument doc)
        {
            // Only the first "fcstsummary" element found at any depth is used. RegionalStories and
            // each region's Paras are nested lazy queries over "region" and "para" descendants.
            var wws = from xml in doc.Descendants("fcstsummary")
                      select new WeatherSummary
                      {
                          Headline = ParseString(xml.Element("headline")),
                          Date = ParseDateTime(xml.Element("date")),
                          Time = ParseDateTime(xml.Element("time")),
                          Synopsis = ParseString(xml.Element("synopsis")),
                          WxClass = WeatherClass.NationalFcstSummary,
                          RegionalStories = from region in xml.Descendants("region")
                                            select new WeatherSummary.FcstRegion
                                            {
                                                Name = ParseString(region.Attribute("name")),
                                                Paras = from para in region.Descendants("para")
                                                        select para.Value,
                                            },
                          ImageUrl = NationalForecastSummaryImgUrl,
                      };
            // FirstOrDefault gives null when the feed has no such element, and GetSevereSummaries
            // checks for that before adding.
            return wws.FirstOrDefault();
        }

        private static WeatherSummary BuildTropicalSummary(XDocument doc)
        {
            var wws = from xml in doc.Descendants("tropical")
                      select new WeatherSummary
                      {
                          Headline = ParseString(xml.Element("headline")),
                          Date = ParseDateTime(xml.Element("date")),
                          Time = ParseDateTime(xml.Element("time")),
                          Synopsis = ParseString(xml.Element("synopsis")),
                          WxClass = WeatherClass.TropicalSummary,
                          Paras = from para in xml.Descendants("para")
                                  select para.Value + Environment.NewLine,
                          ImageUrl = TropicalSummaryImgUrl,
                      };
            return wws.FirstOrDefault();
        }

        private static WeatherSummary BuildStormWatchSummary(XDocument doc)
        {
            // Has the same shape as the tropical summary, but its paragraph text is kept
            // unchanged.
            var wws = from xml in doc.Descendants("stormwatch")
                      select new WeatherSummary
                      {
                          Headline = ParseString(xml.Element("headline")),
                          Date = ParseDateTime(xml.Element("date")),
                          Time = ParseDateTime(xml.Element("time")),
                          Synopsis = ParseString(xml.Element("synopsis")),
                          WxClass = WeatherClass.StormWatchSummary,
                          Paras = from para in xml.Descendants("para")
                                  select para.Value,
                          ImageUrl = StormWatchSummaryImgUrl,
                      };
            return wws.FirstOrDefault();
        }
    }
}
