/*
 * Turns weather map service data into map layers, landmark tiles, image URLs and legend URLs.
 * GetMapLayers and GetMapImages each download the XML listing at TileSeriesListUrl and pass the
 * parsed document to BuildLayer or BuildFutureLayer. Those read zoom limits from the layer node
 * and a time offset from the "tiles" node, and turn each series entry into a MapLayerInfo with a
 * tile URL template. GetLandmarks fetches one points-of-interest XML per quad key and merges the
 * points. Download and parse failures do not throw: the catch blocks call CacheUtil.RemoveKey with
 * the URL and return an empty or partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Maps;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Services.Weather
{
    /// <summary>
    /// Relies on DownloadString, Configuration and the Parse helpers from AbstractDataProvider.
    /// </summary>
    public class MapProvider : AbstractDataProvider
    {
        public MapProvider()
        {
            // Sets the inherited Expiration to 290 seconds for this provider.
            Expiration = TimeSpan.FromSeconds(290);
        }

        #region Fields

        /// <summary>
        /// The arguments are the layer node name, the series unixDate and a quad key. The quad key
        /// is filled in with the literal text "{quadkey}", so a later step can substitute it per
        /// tile.
        /// </summary>
        private const string TileServerUrl = "http://tiles.example/TileServer/imgs/{0}/u{1}/{2}.png";
        /// <summary>
        /// The arguments are the layer node name, the parent series unixDate, the forecast frame
        /// unixDate and the literal "{quadkey}". Forecast tiles are therefore addressed by two
        /// timestamps.
        /// </summary>
        private const string FutureTileServerUrl = "http://tiles.example/TileServer/ff/{0}/u{1}/u{2}/{3}.png";
        /// <summary>
        /// The arguments are the lower-cased location type, one quad key and the DS2 API key.
        /// </summary>
        private const string PointsOfInterestUrl = @"http://poi.example/wxdata/wxdata/bytile/get.xml?what={0}&where={1}&key={2}";
        /// <summary>
        /// The arguments are latitude, longitude, zoom, then two mapsize numbers, then the Bing
        /// key. GetBingMapImage fills the mapsize numbers with height first and width second.
        /// </summary>
        private const string BingMapImageUrl = @"http://dev.virtualearth.net/REST/V1/Imagery/Map/Road/{0},{1}/{2}?mapsize={3},{4}&key={5}";

        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieves the landmarks to be overlaid on the map, based on where and what data is available.
        /// </summary>
        /// <param name="quadKeys">The quadKeys associated with the tiles for the current map window.</param>
        /// <param name="locType">The type of data to retrieve.</param>
        public async Task<TileInfoCollection> GetLandmarks(IEnumerable<string> quadKeys, LocationType locType)
        {
            // Holds the points from every quad key, so one request that succeeds still contributes
            // when another fails.
            var col = new List<TileInfo>();
            // The quad keys are fetched one at a time, with each download awaited before the next
            // URL is built.
            foreach (var quadKey in quadKeys)
            {
                // The "what" value is the enum name in lower case. For example, a LocationType
                // member named City becomes "city".
                var path = string.Format(PointsOfInterestUrl,
                    locType.ToString().ToLower(),
                    quadKey,
                    this.Configuration.DS2ApiKey
                );
                // A failed download or bad XML affects only this quad key: its points are skipped
                // and the loop goes on.
                try
                {
                    var xml = await this.DownloadString(new Uri(path)).ConfigureAwait(false);
                    var doc = XDocument.Parse(xml);
                    col.AddRange(this.BuildTileInfos(doc));
                }
                catch
                {
                    // Calls RemoveKey with the same string that was used to build the download
                    // Uri.
                    CacheUtil.RemoveKey(path);
                }
            }

            // Returns an empty collection, not null, when quadKeys is empty or every request
            // failed.
            return new TileInfoCollection(col);
        }

        /// <summary>
        /// Gets a collection of available data from the mapping server.
        /// </summary>
        public async Task<MapLayers> GetMapLayers()
        {
            // The same listing URL is used by GetMapImages. Both methods download and parse it on
            // every call.
            var path = new Uri(this.Configuration.TileSeriesListUrl);
            try
            {
                var xml = await this.DownloadString(path).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                var layers = new MapLayers();
                // Each BuildLayer and BuildFutureLayer call has its own try/catch. A layer node
                // missing from the XML therefore leaves only that property as an empty collection,
                // and the other layers still load.
                layers.Clouds = this.BuildLayer(doc, "clouds");
                layers.DewPoint = this.BuildLayer(doc, "dewpoint");
                layers.EuroRad = this.BuildLayer(doc, "eurorad");
                layers.FeelsLike = this.BuildLayer(doc, "feelslike");
                layers.Radar = this.BuildLayer(doc, "radar");
                layers.Rain = this.BuildLayer(doc, "rain");
                layers.Satellite = this.BuildLayer(doc, "sat");
                layers.SatelliteRadar = this.BuildLayer(doc, "satrad");
                layers.Snow = this.BuildLayer(doc, "snow");
                layers.Temp = this.BuildLayer(doc, "temp");
                layers.UV = this.BuildLayer(doc, "uv");
                layers.WindSpeed = this.BuildLayer(doc, "windspeed");

                // The forecast node names differ from the current ones: some use a "_ff" suffix,
                // others also have a "future_" prefix.
                layers.FutureTemp = this.BuildFutureLayer(doc, "temp_ff");
                layers.FutureRadar = this.BuildFutureLayer(doc, "future_radar_ff");
                layers.FutureClouds = this.BuildFutureLayer(doc, "clouds_ff");
                layers.FutureDewpoint = this.BuildFutureLayer(doc, "dewpoint_ff");
                layers.FutureFeelsLike = this.BuildFutureLayer(doc, "feelslike_ff");
                layers.FutureRain = this.BuildFutureLayer(doc, "future_rain_ff");
                layers.FutureSatRad = this.BuildFutureLayer(doc, "future_satrad_ff");
                layers.FutureSnow = this.BuildFutureLayer(doc, "future_snow_ff");
                layers.FutureUV = this.BuildFutureLayer(doc, "uv_ff");
                layers.FutureWindSpeed = this.BuildFutureLayer(doc, "windspeed_ff");

                return layers;
            }
            catch
            {
                // Reached only when the download or the XML parse fails, because the layer
                // builders catch their own errors. The caller gets a MapLayers with no properties
                // set.
                CacheUtil.RemoveKey(path.ToString());
                return new MapLayers();
            }
        }

        /// <summary>
        /// Gets map image URLs for available layer info data.
        /// </summary>
        public async Task<MapImageCollection> GetMapImages(Location loc, int height, int width, int zoom, MapLayerType layer)
        {
            // Downloads the full listing even though only the layer named by the requested type is
            // read from it.
            var path = new Uri(this.Configuration.TileSeriesListUrl);
            try
            {
                var xml = await this.DownloadString(path).ConfigureAwait(false);
                var doc = XDocument.Parse(xml);
                // Bundles the call arguments so BuildMapImages takes a single object.
                var param = new ImageParameters()
                {
                    Loc = loc,
                    Height = height,
                    Width = width,
                    Zoom = zoom,
                    Type = layer
                };
                // BuildMapImages looks up the layer node by the lower-cased enum name. The
                // requested MapLayerType must therefore match a node name in the listing.
                return this.BuildMapImages(doc, param);
            }
            catch
            {
                // On failure the caller gets an empty MapImageCollection instead of an exception.
                CacheUtil.RemoveKey(path.ToString());
                return new MapImageCollection();
            }
        }

        /// <summary>
        /// Gets the URL used for imagery from the Bing Map API.
        /// </summary>
        public string GetBingMapImage(Location loc, int height, int width, int zoom)
        {
            // Location values are inserted with string.Format's default formatting, so the decimal
            // separator follows the current culture.
            return string.Format(BingMapImageUrl,
                loc.Latitude,
                loc.Longitude,
                zoom,
                height,
                width,
                Configuration.BingApiKey);
        }

        /// <summary>
        /// Gets the URL to retrieve Map Tool images.
        /// </summary>
        public string GetMapServerImage(Location loc, int height, int width, int zoom, MapLayerType type)
        {
            // Radar requested for a location outside the American continents is switched to
            // Eurorad. A Radar request for a European point therefore produces layers=eurorad.
            if (type == MapLayerType.Radar && !loc.InAmericanContinents())
                type = MapLayerType.Eurorad;

            // The layer name is the lower-cased enum name. The ts, logo and baseLogo flags are
            // always sent as false.
            return string.Format("{0}?lat={1}&lng={2}&h={3}&w={4}&zoom={5}&layers={6}&ts=false&logo=false&baseLogo=false",
                Configuration.MapServerUrl,
                loc.Latitude,
                loc.Longitude,
                height,
                width,
                zoom,
                type.ToString().ToLower());
        }

        /// <summary>
        /// Gets the map legend based on the type provided.
        /// </summary>
        public string GetMapLegend(MapLayerType typ)
        {
            // Each current layer type and its forecast counterpart share one legend image under
            // MapLegendUrl.
            switch (typ)
            {
                case MapLayerType.Radar:
                case MapLayerType.FutureRadar: return string.Format("{0}/{1}", Configuration.MapLegendUrl, "Radar.png");
                case MapLayerType.Clouds:
                case MapLayerType.FutureClouds: return string.Format("{0}/{1}", Configuration.MapLegendUrl, "Clouds.png");
                case MapLayerType.FeelsLike:
                // Units set to English selects the base image file. Any other unit system selects
                // the file whose name ends in "C".
                case MapLayerType.FutureFeelsLike: return (AppServices.Settings.LocalSettings.Units == UnitSystem.English) ? string.Format("{0}/{1}", Configuration.MapLegendUrl, "Feels.png") : string.Format("{0}/{1}", Configuration.MapLegendUrl, "FeelsC.png");
                case MapLayerType.Rain:
                case MapLayerType.FutureRain: return (AppServices.Settings.LocalSettings.Units == UnitSystem.English) ? string.Format("{0}/{1}", Configuration.MapLegendUrl, "Precip.png") : string.Format("{0}/{1}", Configuration.MapLegendUrl, "PrecipC.png");
                case MapLayerType.Snow:
                case MapLayerType.FutureSnow: return (AppServices.Settings.LocalSettings.Units == UnitSystem.English) ? string.Format("{0}/{1}", Configuration.MapLegendUrl, "Snow.png") : string.Format("{0}/{1}", Configuration.MapLegendUrl, "SnowC.png");
                case MapLayerType.Temp:
                case MapLayerType.FutureTemp: return (AppServices.Settings.LocalSettings.Units == UnitSystem.English) ? string.Format("{0}/{1}", Configuration.MapLegendUrl, "Temperature.png") : string.Format("{0}/{1}", Configuration.MapLegendUrl, "TemperatureC.png");
                case MapLayerType.UV:
                case MapLayerType.FutureUV: return string.Format("{0}/{1}", Configuration.MapLegendUrl, "Uv.png");
                case MapLayerType.WindSpeed:
                case MapLayerType.FutureWindSpeed: return string.Format("{0}/{1}", Configuration.MapLegendUrl, "Windspeed.png");
                case MapLayerType.Sat:
                case MapLayerType.FutureSatRad: return string.Format("{0}/{1}", Configuration.MapLegendUrl, "Windspeed.png");
                case MapLayerType.SatRad:
                case MapLayerType.FutureSat: return string.Format("{0}/{1}", Configuration.MapLegendUrl, "Windspeed.png");
                // A type with no case, such as Eurorad, gets an empty string rather than a URL.
                default: return string.Empty;
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Produces one MapImage per series entry of the requested layer. All of them carry the
        /// same server URL and differ only in Effective.
        /// </summary>
        private MapImageCollection BuildMapImages(XDocument doc, ImageParameters param)
        {
            // If the layer node is missing, BuildLayer returns an empty collection, and so does
            // this method.
            var col = this.BuildLayer(doc, param.Type.ToString().ToLower());
            var images = new MapImageCollection();
            MapImage m;

            foreach (var cur in col)
            {
                // Unlike GetMapServerImage, this does not switch Radar to Eurorad for locations
                // outside the American continents.
                var url = string.Format("{0}?lat={1}&lng={2}&h={3}&w={4}&zoom={5}&layers={6}&ts=false&logo=false&baseLogo=false",
                    Configuration.MapServerUrl,
                    param.Loc.Latitude,
                    param.Loc.Longitude,
                    param.Height,
                    param.Width,
                    param.Zoom,
                    param.Type.ToString().ToLower());
                m = new MapImage()
                {
                    Effective = cur.Effective ?? DateTime.Now,
                    Height = param.Height,
                    ImageUrl = new Uri(url, UriKind.Absolute),
                    Type = param.Type,
                    Width = param.Width,
                    Zoom = param.Zoom
                };
                images.Add(m);
            }
            return images;
        }

        /// <summary>
        /// Turns each "point" element, at any depth, into a TileInfo. Missing child elements are
        /// passed on to the inherited Parse helpers.
        /// </summary>
        private IEnumerable<TileInfo> BuildTileInfos(XDocument doc)
        {
            var col = from xml in doc.Descendants("point")
                      select new TileInfo()
                      {
                          Latitude = ParseDouble(xml.Element("lat")),
                          Longitude = ParseDouble(xml.Element("lng")),
                          LSup = ParseDateTime(xml.Element("lsup")),
                          PointID = ParseString(xml.Attribute("id")),
                          Temp = ParseInt(xml.Element("tmp")),
                          TileName = ParseString(xml.Element("dnam")),
                          WxClass = ParseEnum<WeatherClass>(xml.Element("class"))
                      };
            // The query is wrapped in a collection here, so it is enumerated inside GetLandmarks'
            // try block. A parse exception is then caught there, not later.
            return new TileInfoCollection(col);
        }

        /// <summary>
        /// Builds the current-time frames for one layer node. Any missing node or attribute gives a
        /// null reference, which the catch turns into an empty collection.
        /// </summary>
        private MapLayerInfoCollection BuildLayer(XDocument doc, string standardNode)
        {
            try
            {
                // Only the first element with this name is used. A maxZoom value that does not
                // parse as an integer becomes MaxZoom 0.
                string maxZoom = doc.Descendants(standardNode).Select(zm => zm).FirstOrDefault().Attribute("maxZoom").Value;
                int maxZoomInt;
                bool didParseMaxZoom = Int32.TryParse(maxZoom, out maxZoomInt);

                // nativeZoom feeds MinZoom on the result. An unparsable value gives 0.
                string nativeZoom = doc.Descendants(standardNode).Select(zm => zm).FirstOrDefault().Attribute("nativeZoom").Value;
                int nativeZoomInt;
                bool didParseNativeZoom = Int32.TryParse(nativeZoom, out nativeZoomInt);

                // The offset is read from the first "tiles" element, not from the layer node, so
                // all layers share it.
                string tzOffset = doc.Descendants("tiles").Select(tz => tz).FirstOrDefault().Attribute("offset").Value;
                int tzOffsetInt;
                bool didParseTzOffset = Int32.TryParse(tzOffset, out tzOffsetInt);

                // For example, node "radar" with a series unixDate of "X" yields the tile URL
                // ".../imgs/radar/uX/{quadkey}.png". Frames are sorted by Effective, oldest first.
                var tiles = (from xml in doc.Descendants(standardNode).FirstOrDefault().Descendants("series")
                             select new MapLayerInfo()
                             {
                                 UnixDate = ParseString(xml.Attribute("unixDate")),
                                 Effective = ParseMapDate(xml.Attribute("unixDate"), didParseTzOffset ? tzOffsetInt : 0),
                                 IsPast = false,
                                 IsForecastLayer = false,
                                 TileSourceUrl = string.Format(TileServerUrl, standardNode.ToLower(), ParseString(xml.Attribute("unixDate")), "{quadkey}")
                             }).OrderBy(o => o.Effective);
                return new MapLayerInfoCollection(tiles) { MaxZoom = (didParseMaxZoom ? maxZoomInt : 0), MinZoom = (didParseNativeZoom ? nativeZoomInt : 0) };
            }
            catch
            {
                // Calls RemoveKey with the listing URL whenever one layer cannot be built.
                CacheUtil.RemoveKey(Configuration.TileSeriesListUrl);
                return new MapLayerInfoCollection();
            }            
        }

        /// <summary>
        /// Same as BuildLayer, but for forecast nodes. Every "ff" element under a series becomes
        /// its own frame.
        /// </summary>
        private MapLayerInfoCollection BuildFutureLayer(XDocument doc, string standardNode)
        {
            try
            {
                string maxZoom = doc.Descendants(standardNode).Select(zm => zm).FirstOrDefault().Attribute("maxZoom").Value;
                int maxZoomInt;
                bool didParseMaxZoom = Int32.TryParse(maxZoom, out maxZoomInt);

                string nativeZoom = doc.Descendants(standardNode).Select(zm => zm).FirstOrDefault().Attribute("nativeZoom").Value;
                int nativeZoomInt;
                bool didParseNativeZoom = Int32.TryParse(nativeZoom, out nativeZoomInt);

                string tzOffset = doc.Descendants("tiles").Select(tz => tz).FirstOrDefault().Attribute("offset").Value;
                int tzOffsetInt;
                bool didParseTzOffset = Int32.TryParse(tzOffset, out tzOffsetInt);

                // Unlike BuildLayer, this reads the series of every matching node, not just the
                // first.
                var series = doc.Descendants(standardNode).Descendants("series");
                // Pairs each forecast frame with its parent series unixDate. A parent without that
                // attribute throws, which empties the whole layer.
                var tiles = (from xml in series.Descendants("ff").Select(xml => new { xml, seriesDte = xml.Parent.Attribute("unixDate").Value })
                             select new MapLayerInfo()
                             {
                                 UnixDate = ParseString(xml.xml.Attribute("unixDate")),
                                 Effective = ParseMapDate(xml.xml.Attribute("unixDate"), didParseTzOffset ? tzOffsetInt : 0),
                                 IsPast = false,
                                 IsForecastLayer = true,
                                 TileSourceUrl = string.Format(FutureTileServerUrl, 
                                    standardNode.ToLower(), 
                                    xml.seriesDte, 
                                    ParseString(xml.xml.Attribute("unixDate")),    
                                    "{quadkey}")
                             }).OrderBy(o => o.Effective);
                // Frames from all series are merged and ordered by their own Effective time.
                return new MapLayerInfoCollection(tiles) { MaxZoom = (didParseMaxZoom ? maxZoomInt : 0), MinZoom = (didParseNativeZoom ? nativeZoomInt : 0) };
            }
            catch
            {
                // Same failure handling as BuildLayer: RemoveKey on the listing URL, then an empty
                // collection.
                CacheUtil.RemoveKey(Configuration.TileSeriesListUrl);
                return new MapLayerInfoCollection();
            }
        }

        /// <summary>
        /// Carries the GetMapImages arguments into BuildMapImages.
        /// </summary>
        private class ImageParameters
        {
            public Location Loc { get; set; }
            public int Height { get; set; }
            public int Width { get; set; }
            public int Zoom { get; set; }
            public MapLayerType Type { get; set; }
        }

        /// <summary>
        /// Converts a unixDate attribute into local time. A missing or empty value yields
        /// DateTime.MinValue.
        /// </summary>
        private static DateTime ParseMapDate(XObject d, int offSet)
        {
            var value = GetValue(d);
            if (String.IsNullOrEmpty(value))
                return DateTime.MinValue;

            // Only the first ten characters are read as seconds since 1970 UTC, so "1300000000123"
            // becomes 1300000000. offSet is divided by 1000 in integer math before it is added, so
            // 3600000 adds 3600 seconds and 1500 adds only 1. Text shorter than ten characters
            // makes Substring throw.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Double.Parse(value.Substring(0, 10)) + (offSet / 1000)).ToLocalTime();
        }

        #endregion
    }
}
