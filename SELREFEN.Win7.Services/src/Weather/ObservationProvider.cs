/*
 * Fetches sun, moon, rain and current-observation XML from the server at
 * Configuration.DS2ServerAddress and maps it into weather models. Each public method builds a URL
 * from a path segment, the location's Key and the API key. It downloads the URL with the inherited
 * DownloadString, parses it into an XDocument and hands it to a private Build method that reads
 * the first matching element or every one. Times are shifted by the location's TZ value, used as
 * an hour offset. On any exception a method removes its URL from CacheUtil and returns a new,
 * empty model instead of throwing.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Weather;
using System.Globalization;
using System.Threading.Tasks;

namespace SELREFEN.Win7.Services.Weather
{
    public class ObservationProvider : AbstractDataProvider
    {
        

        /// <summary>
        /// Returns one SunRiseSet for each sunRiseSet element; days is sent as the days query
        /// value, so days 3 requests ss/{key}.xml?key=...&amp;days=3.
        /// </summary>
        public async Task<SunRiseSetCollection> GetSunRiseSet(Location location, int days)
        {
            var urlString = string.Format("{0}{1}/{2}.xml?key={3}&days={4}", Configuration.DS2ServerAddress, "ss", location.Key,
                                        Configuration.DS2ApiKey, days);
          
            XDocument doc;
            string docString; 
            try
            {
               docString = await DownloadString(new Uri(urlString));
               doc = XDocument.Parse(docString);
               return BuildSunRiseSetCollection(doc, location.TZ);
            }
            catch
            {
                // The catch takes every exception from the download, the parse or the builder;
                // clearing the URL's cache entry makes the next call download it again.
                CacheUtil.RemoveKey(urlString);
                return new SunRiseSetCollection();
            }
        }

        /// <summary>
        /// Sends the same request as the overload but without days, and uses only the first
        /// sunRiseSet element.
        /// </summary>
        public async Task<SunRiseSet> GetSunRiseSet(Location location)
        {
            var urlString = string.Format("{0}{1}/{2}.xml?key={3}", Configuration.DS2ServerAddress, "ss", location.Key, Configuration.DS2ApiKey);

            XDocument doc;
            string docString;
            try
            {
               docString = await DownloadString(new Uri(urlString));
                doc = XDocument.Parse(docString);
                return BuildSunRiseSet(doc, location.TZ);
            }
            catch
            {
                CacheUtil.RemoveKey(urlString);
                return new SunRiseSet();
            }
        }

        /// <summary>
        /// Returns a MoonPhaseCollection built from nested moonData elements; on failure the
        /// collection is empty.
        /// </summary>
        public async Task<MoonPhaseCollection> GetMoonPhase(Location location, int days)
        {
            var urlString = string.Format("{0}{1}/{2}.xml?key={3}&day={4}", Configuration.DS2ServerAddress, "moon", location.Key,
                                          Configuration.DS2ApiKey, days);

            XDocument doc;
            string docString;
            try
            {
                docString = await DownloadString(new Uri(urlString)).ConfigureAwait(false);
                doc = XDocument.Parse(docString);
                return BuildMoonPhase(doc, location.TZ);
            }
            catch
            {
                CacheUtil.RemoveKey(urlString);
                return new MoonPhaseCollection();
            }
        }

        public async Task<CurrentCondition> GetCurrentCondition(Location location, bool useHiRad, UnitSystem units)
        {

            var ci = CultureInfo.CurrentUICulture;
            // useHiRad picks the obs_hirad path over obs; the locale is the UI culture's
            // two-letter language, so en-US gives locale=en.
            var currentConditionUrlString = useHiRad ? string.Format("{0}obs_hirad/{1}.xml?key={2}&locale={3}", Configuration.DS2ServerAddress, location.Key, Configuration.DS2ApiKey, ci.TwoLetterISOLanguageName) :
                string.Format("{0}obs/{1}.xml?key={2}&locale={3}", Configuration.DS2ServerAddress, location.Key, Configuration.DS2ApiKey, ci.TwoLetterISOLanguageName);
            var secondaryUrlString = string.Format("{0}{1}/{2}.xml?key={3}", Configuration.DS2ServerAddress, "now_hirad", location.Key, Configuration.DS2ApiKey);
            XDocument doc;
            string currentConditionString;
            
            try
            {
                currentConditionString = await DownloadString(new Uri(currentConditionUrlString)).ConfigureAwait(false);
                doc = XDocument.Parse(currentConditionString);
                // BuildCurrentCondition returns null when the document has no observation element;
                // the RainPhrase assignment then throws, and the catch returns an empty
                // CurrentCondition.
                var currentCondition = BuildCurrentCondition(doc, location.TZ);

                
                // GetRainPhrase and GetSunRiseSet catch their own failures, so a failed rain or
                // sun request leaves an empty or null value on the condition instead of aborting
                // this method.
                var rain = await GetRainPhrase(location).ConfigureAwait(false);

                currentCondition.RainPhrase = rain;
                   
                // Add SunRiseSet
                
                var sunRiseSet = await GetSunRiseSet(location).ConfigureAwait(false);

                currentCondition.SunRiseSet = sunRiseSet;

                // The nowcast is fetched last; if it fails, the observation already built is
                // discarded and an empty CurrentCondition is returned.
                var secondaryString = await DownloadString(new Uri(secondaryUrlString)).ConfigureAwait(false);
                var secondaryDoc = XDocument.Parse(secondaryString);
                // Only the first hiradNowcast element is read; if there is none, element is null
                // and the observation's values stand.
                var element = secondaryDoc.Descendants("hiradNowcast").Select(xml => new
                {
                    phrase = ParseString(xml.Element("phrase")),
                    snowFall = ParseDouble(xml.Element("snowfall"))
                }).FirstOrDefault();
                if (element != null)
                {
                    // The nowcast's phrase and snowfall replace the observation's values,
                    // overwriting the SnowFall that was read from snowIncr.
                    currentCondition.Phrase = element.phrase;
                    // ParseDouble gives 0 for a missing snowfall element, so Value does not throw
                    // here and the nowcast then reports no snowfall.
                    currentCondition.SnowFall = element.snowFall.Value;
                }
                // The unit switch runs after every field is set, so it sees the nowcast values as
                // well.
                currentCondition.SwitchScale(units);
                return currentCondition;
            }
            catch
            {
                // Both the observation's and the nowcast's cache entries are cleared, so a bad
                // response of either is fetched again on the next call.
                CacheUtil.RemoveKey(currentConditionUrlString);
                CacheUtil.RemoveKey(secondaryUrlString);
                return new CurrentCondition();
            }
            

        }

        public async Task<Rain> GetRainPhrase(Location location)
        {
            var urlString = string.Format("{0}{1}/{2}.xml?key={3}", Configuration.DS2ServerAddress, "wwir", location.Key,
                                          Configuration.DS2ApiKey);
            

            XDocument doc;
            string docString;
            try
            {
                docString = await DownloadString(new Uri(urlString)).ConfigureAwait(false);
                doc = XDocument.Parse(docString);
                return BuildRain(doc);
            }
            catch
            {
                CacheUtil.RemoveKey(urlString);
                return new Rain();
            }
        }

        /// <summary>
        /// Reads the first wwir element; if there is none, FirstOrDefault yields null and
        /// GetRainPhrase returns that null rather than a new Rain.
        /// </summary>
        private Rain BuildRain(XDocument doc)
        {
            return doc.Descendants("wwir").Select(xml => new Rain
            {
                StandardPhrase = ParseString(xml.Element("standardPhrase")),
                BluntPhrase = ParseString(xml.Element("bluntPhrase")),
                TypeCode = ParseInt(xml.Element("overallType"))
            }).FirstOrDefault();
        }

        private CurrentCondition BuildCurrentCondition(XDocument doc, double offset)
        {
            return doc.Descendants("observation").Select(xml => new CurrentCondition
            {
                Key = ParseString(xml.Attribute("key")),
                LocalTime = DateTime.Now.ToUniversalTime().AddHours(offset),
                ObsName = ParseString(xml.Element("obsName")),
                WxClass = ParseEnum<WeatherClass>(xml.Element("class")),
                Tend = ParseInt(xml.Element("tend")),
                Reported = ParseEpochDateGMTToLocalOffset(xml.Element("date"), offset),
                Visibility = ParseDouble(xml.Element("visibility")),
                Temp = ParseInt(xml.Element("temp")),
                IconCode = ParseInt(xml.Element("wxIcon")),
                DewPoint = ParseInt(xml.Element("dewPoint")),
                Pressure = ParseDouble(xml.Element("pressure")),
                FeelsLike = ParseInt(xml.Element("feelsLike")),
                Humidity = ParseInt(xml.Element("humid")),
                SnowFall = ParseDouble(xml.Element("snowIncr")),
                Wind = new Wind
                {
                    Gust = ParseInt(xml.Element("wGust")),
                    DirectionCode = ParseString(xml.Element("wDir")),
                    Speed = ParseInt(xml.Element("wSpeed")),
                    DirectionString = ParseString(xml.Element("wDirText"))
                },
                UV = new UVIndex
                {
                    Index = ParseInt(xml.Element("uv")),
                    Text = ParseString(xml.Element("uvText"))
                },
                Text = ParseString(xml.Element("text"))

            }).FirstOrDefault();
        }

        private SunRiseSet BuildSunRiseSet(XDocument sunDoc, double offset)
        {
            // Takes the first sunRiseSet under a riseSet element, or null if there is none. Value
            // is read on both parsed times, so a null parse result throws
            // InvalidOperationException, which the caller's catch turns into an empty SunRiseSet.
            return sunDoc.Descendants("riseSet").Descendants("sunRiseSet").Select(xml => new SunRiseSet
            {
                Rise = ParseEpochDateGMTToLocalOffset(xml.Element("rise"), offset).Value,
                Set = ParseEpochDateGMTToLocalOffset(xml.Element("set"), offset).Value
            }).FirstOrDefault();
        }

        private SunRiseSetCollection BuildSunRiseSetCollection(XDocument sunDoc, double offset)
        {
            // The Select is deferred: the elements are parsed, and Value is read, only when
            // SunRiseSetCollection enumerates the sequence.
            var sunRiseSets = sunDoc.Descendants("riseSet").Descendants("sunRiseSet").Select(xml => new SunRiseSet
            {
                Rise = ParseEpochDateGMTToLocalOffset(xml.Element("rise"), offset).Value,
                Set = ParseEpochDateGMTToLocalOffset(xml.Element("set"), offset).Value
            });

            return new SunRiseSetCollection(sunRiseSets);
        }


        private MoonPhaseCollection BuildMoonPhase(XDocument moonDoc, double offset)
        {
            // Descendants is applied twice, so only moonData elements nested inside another
            // moonData element are mapped. Rise and Set keep the parsed nullable values instead of
            // taking Value as the sunrise builders do.
            var moonPhases = moonDoc.Descendants("moonData").Descendants("moonData").Select(xml => new MoonPhase
            {

                Rise = ParseEpochDateGMTToLocalOffset(xml.Element("rise"), offset),
                Set = ParseEpochDateGMTToLocalOffset(xml.Element("set"), offset),
                IconCode = ParseInt(xml.Element("icon")),
                Phrase = ParseString(xml.Element("phrase"))
            });

            return new MoonPhaseCollection(moonPhases);
        }

     

    }
}
