/*
 * Downloads an XML metrics configuration and builds a MetricsConfig whose Beacons map each beacon
 * name to a URL template. BuildConfig joins each beacon element to a named baseurl entry, fills
 * that base URL's %%name%% tokens from the beacon's var elements and then appends the beacon's url
 * text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using SELREFEN.Win7.Models.Metrics;

namespace SELREFEN.Win7.Services.Metrics
{
    /// <summary>
    /// This provider loads the metrics configuration from an XML endpoint
    /// </summary>
    class MetricsProvider : AbstractDataProvider
    {
        /// <remarks>
        /// ASYNCHRONOUS
        /// </remarks>
        public async Task<MetricsConfig> GetConfig(bool useProd)
        {
            // This setting is both the address downloaded and the cache key cleared when the load
            // fails.
            var id = AppServices.Settings.ServerSettings.MetricConfig;

            try
            {
                var xml = await DownloadString(new Uri(id)).ConfigureAwait(false);

                var doc = XDocument.Parse(xml);
                return BuildConfig(doc);
            }
            catch (Exception)
            {
                // remove the key from cache, so we can try again later
                CacheUtil.RemoveKey(id);

                // Any failure in download, parsing or building gives null, which MetricsService
                // treats as no config and retries later.
                return null;
            }
        }

        private MetricsConfig BuildConfig(XDocument doc)
        {
            var query = doc.Descendants("beacon").Select(xml => new {
                Name = ParseString(xml.Attribute("name")),
                BaseUrlName = xml.Descendants("url").FirstOrDefault() == null ? string.Empty : xml.Descendants("url").FirstOrDefault().Attribute("baseurl").Value,
                UrlAddOn = ParseString(xml.Descendants("url").FirstOrDefault()),
                Parameters = xml.Descendants("var").Select(var =>
                   new { Name = ParseString(var.Attribute("name")), Text = var.Value })
            });

            var baseUrlQ = doc
                .Descendants("baseurls")
                .Descendants("baseurl")
                .Select(xml =>
                    new { Name = ParseString(xml.Attribute("name")), Url = ParseString(xml) });

            var config = new MetricsConfig();

            var baseUrls = baseUrlQ.ToList();
            var beacons = query.ToList();

            foreach (var beacon in beacons)
            {
                // A beacon whose baseurl attribute names no baseurl entry gets no URL and is left
                // out of Beacons.
                var baseUrl = baseUrls.FirstOrDefault(o => o.Name == beacon.BaseUrlName);
                string theUrl;

                if (baseUrl != null)
                {
                    theUrl = baseUrl.Url;
                    foreach (var parameter in beacon.Parameters)
                    {
                        // Replacing %% params
                        var param = string.Format("%%{0}%%", parameter.Name);
                        // Token names are used as written and case-sensitive: var ID with text 7
                        // turns a=%%ID%% into a=7, and the addon &p=home then gives a=7&p=home.
                        theUrl = theUrl.Replace(param, parameter.Text);
                    }

                    // If beacon names repeat, the first one with a known base URL wins and later
                    // ones are dropped.
                    if (!config.Beacons.ContainsKey(beacon.Name))
                        config.Beacons.Add(beacon.Name, string.Format("{0}{1}", theUrl, beacon.UrlAddOn));
                }
            }

            return config;
        }
        
    }
}
