/*
 * Downloads XML video feeds, parses them with LINQ to XML into video and mezzanine collections,
 * and adds location filtering and keyword search on top of them. Each feed method takes the same
 * path: DownloadString from the base class, XDocument.Parse, then BuildVideoCollection or
 * BuildMezzanine. On any exception a feed method calls CacheUtil.RemoveKey with the feed URL and
 * returns null. The location and search methods call the feed methods and treat a null result as
 * an empty collection, so a failed feed yields no clips rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Video;
using SELREFEN.Win7.Models.Location;

namespace SELREFEN.Win7.Services.Video
{
    public class VideoProvider : AbstractDataProvider
    {
        #region fields

        /// <summary>
        /// Each URL is both the download address and the key passed to CacheUtil.RemoveKey when
        /// that feed fails, so a URL and its key must stay equal.
        /// </summary>
        private const string NewsUrl = @"http://media.example/multimedia/syndication/news/MRSSAdaptive.xml";
        private const string Top100LocalsUrl = @"http://media.example/multimedia/syndication/top100locals/MRSSAdaptive.xml";
        private const string NationalForecastUrl = @"http://media.example/multimedia/syndication/nationalforecasts/MRSSAdaptive.xml";
        private const string RegionalForecastUrl = @"http://media.example/multimedia/syndication/regionals/MRSSAdaptive.xml";
        private const string OnTVUrl = @"http://media.example/multimedia/syndication/ontv/MRSSAdaptive.xml ";
        private const string HDVideoMezzanine = @"http://media.example/multimedia/syndication/MRSSMezzanineHD.xml";
        private const string SDVideoMezzanine = @"http://media.example/multimedia/syndication/MRSSMezzanine.xml";

        #endregion

        #region Public API

        /// <summary>
        /// Returns null, not an empty collection, when the download or parse throws, so callers
        /// must check for null.
        /// </summary>
        public async Task<VideoMezzanineCollection> GetHDVideoMezzanine()
        {
            try
            {
                var xml = await this.DownloadString(new Uri(HDVideoMezzanine)).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                return BuildMezzanine(doc);
            }
            catch
            {
                CacheUtil.RemoveKey(HDVideoMezzanine);
                return null;
            }
        }

        public async Task<VideoMezzanineCollection> GetSDVideoMezzanine()
        {
            try
            {
                var xml = await this.DownloadString(new Uri(SDVideoMezzanine)).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                return BuildMezzanine(doc);
            }
            catch
            {
                CacheUtil.RemoveKey(SDVideoMezzanine);
                return null;
            }
        }

        /// <summary>
        /// RefreshedOn is stamped with local time after parsing; it records when this copy was
        /// built, not any time given in the feed.
        /// </summary>
        public async Task<VideoCollection> GetNewsVideos()
        {
            try
            {
                var xml = await this.DownloadString(new Uri(NewsUrl)).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                var coll = BuildVideoCollection(doc, VideoType.News);
                coll.RefreshedOn = DateTime.Now;

                return coll;
            }
            catch
            {
                CacheUtil.RemoveKey(NewsUrl);
                return null;
            }
        }

        public async Task<VideoCollection> GetLocalForecasts()
        {
            try
            {
                var xml = await this.DownloadString(new Uri(Top100LocalsUrl)).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                var coll = BuildVideoCollection(doc, VideoType.Local);
                coll.RefreshedOn = DateTime.Now;

                return coll;
            }
            catch
            {
                CacheUtil.RemoveKey(Top100LocalsUrl);
                return null;
            }
        }

        /// <summary>
        /// Matches the DMA number read from each clip's "dma" element against loc.DmaID; if several
        /// clips share that number, the first in feed order wins.
        /// </summary>
        public async Task<SELREFEN.Win7.Models.Video.Video> GetLocalForecast(Location loc)
        {
            var coll = await GetLocalForecasts().ConfigureAwait(false) ?? new VideoCollection();

            // GetLocalForecasts returns null when its download or parse fails, which finds no
            // clip, so this returns null; a missing DmaID match yields null too.
            return coll.FirstOrDefault(o => o.DMA == loc.DmaID);
        }

        public async Task<VideoCollection> GetRegionalForecast()
        {
            try
            {
                var xml = await this.DownloadString(new Uri(RegionalForecastUrl)).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                var coll = BuildVideoCollection(doc, VideoType.Regional);
                coll.RefreshedOn = DateTime.Now;

                foreach (var item in coll)
                {
                    // The thumbnail swap from 122.jpg to 300.jpg in BuildVideoCollection is undone here,
                    // so the large image slot shows the small thumbnail URL for regional clips.
                    item.Image300x175 = item.Image122x92;
                }

                return coll;
            }
            catch
            {
                CacheUtil.RemoveKey(RegionalForecastUrl);
                return null;
            }
        }

        public async Task<VideoCollection> GetRegionalForecast(Location loc)
        {
            var coll = await GetRegionalForecast().ConfigureAwait(false) ?? new VideoCollection();
            // A clip is kept when its region matches either the four-region or the nine-region
            // code of the location; a failed feed gives no clips.
            var filtered = coll.Where(o => o.RegionCode == loc.RGN4 || o.RegionCode == loc.RGN9);

            // The result is a new VideoCollection built from the filtered clips, and RefreshedOn
            // is not set on it here.
            return new VideoCollection(filtered);
        }

        public async Task<VideoCollection> GetNationalVideos()
        {
            try
            {
                var xml = await this.DownloadString(new Uri(NationalForecastUrl)).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                var coll = BuildVideoCollection(doc, VideoType.National);
                coll.RefreshedOn = DateTime.Now;

                foreach (var item in coll)
                {
                    // As in the regional feed, the large image slot is given the small thumbnail
                    // URL for national clips.
                    item.Image300x175 = item.Image122x92;
                }

                return coll;
            }
            catch
            {
                CacheUtil.RemoveKey(NationalForecastUrl);
                return null;
            }
        }

        public async Task<VideoCollection> GetOnTVVideos()
        {
            try
            {
                var xml = await this.DownloadString(new Uri(OnTVUrl)).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                var coll = BuildVideoCollection(doc, VideoType.OnTV);
                coll.RefreshedOn = DateTime.Now;

                return coll;
            }
            catch
            {
                CacheUtil.RemoveKey(OnTVUrl);
                return null;
            }
        }

        public async Task<VideoCollection> Search(string value)
        {
            var vids = new VideoCollection();

            // The four feeds are fetched one after another, so search time is their sum. Any feed
            // that fails returns null and adds no clips.
            var news = await this.GetNewsVideos().ConfigureAwait(false);
            var locals = await this.GetLocalForecasts().ConfigureAwait(false);
            var regional = await this.GetRegionalForecast().ConfigureAwait(false);
            var onTv = await this.GetOnTVVideos().ConfigureAwait(false);

            // Results are grouped in the order locals, regional, news, then on-TV, whatever the
            // fetch order; a clip found in two feeds appears twice.
            vids.AddRange(Filter(locals, value));
            vids.AddRange(Filter(regional, value));
            vids.AddRange(Filter(news, value));
            vids.AddRange(Filter(onTv, value));

            return vids;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A clip is kept only when every space-separated term appears, ignoring case, in its
        /// description, its title or one of its keywords through the StringContains comparer, so
        /// terms are joined by AND and fields by OR. For key "snow storm", a clip titled "Snow"
        /// whose description mentions "storm" is kept, while one that only mentions snow is
        /// dropped. An empty key splits into one empty term, which string.Contains always matches,
        /// so every clip passes; a null vids gives an empty result.
        /// </summary>
        private IEnumerable<SELREFEN.Win7.Models.Video.Video> Filter(IEnumerable<SELREFEN.Win7.Models.Video.Video> vids, string key)
        {
            var coll = new VideoCollection();
            var splits = key.Split(' ');
            var bAdd = true;

            foreach (var vid in vids ?? new VideoCollection())
            {
                foreach (var split in splits)
                {
                    if (!vid.Description.ToLower().Contains(split.ToLower()) &&
                        !vid.Title.ToLower().Contains(split.ToLower()) &&
                        !vid.Keywords.Contains(split, new StringContains()))
                    {
                        bAdd = false;
                    }
                }

                if (bAdd)
                    coll.Add(vid);

                // The flag is reset for each clip; without this, one clip that fails a term would
                // drop every clip after it.
                bAdd = true;
            }

            return coll;
        }

        private VideoCollection BuildVideoCollection(XDocument doc, VideoType type)
        {
            // Descendants matches "video" elements at any depth. The large thumbnail is derived by
            // text replacement, so ".../clip_122.jpg" becomes ".../clip_300.jpg", and a URL
            // without "122.jpg" is copied unchanged. VideoUrl comes from the "win8NoAdURL" child
            // of "videoURLs".
            var items = doc.Descendants("video").Select(vid => new SELREFEN.Win7.Models.Video.Video
            {
                ClipId = ParseLong(vid.Element("clipid")),
                Title = ParseString(vid.Element("title")),
                Description = ParseString(vid.Element("description")),
                Image122x92 = ParseString(vid.Element("thumbnailURL")),
                Image300x175 = ParseString(vid.Element("thumbnailURL")).Replace("122.jpg", "300.jpg"),
                VideoUrl = GetVideoUrl(vid.Element("videoURLs"), "win8NoAdURL"),
                RegionCode = ParseString(vid.Element("region")),
                Type = type,
                DMA = ParseInt(vid.Element("dma"))
            });

            return new VideoCollection(items);
        }

        /// <summary>
        /// When the parent element is absent, this returns an empty string instead of calling
        /// ParseString, so a clip with no "videoURLs" gets an empty VideoUrl.
        /// </summary>
        private string GetVideoUrl(XElement elm, string subElm)
        {
            if (elm != null)
                return ParseString(elm.Element(subElm));
            else
                return string.Empty;
        }

        private VideoMezzanineCollection BuildMezzanine(XDocument doc)
        {
            // Each "item" element, at any depth, becomes one mezzanine entry holding the three
            // numeric ids read with ParseLong.
            var items = doc.Descendants("item").Select(mez => new VideoMezzanine
            {
                SubCatId = ParseLong(mez.Element("subcatid")),
                TtId = ParseLong(mez.Element("ttid")),
                ClipId = ParseLong(mez.Element("clipid"))
            });

            return new VideoMezzanineCollection(items);
        }
        #endregion
    }
}
