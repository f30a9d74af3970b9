/*
 * Checks MapProvider: layers read from the tile series list with a tile URL for each frame, the
 * legend URL picked by layer and unit system, and how MapLayerInfo frames compare.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Maps;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Weather;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// The map page's data: MapLayerManager shows the last frame of a layer and loops the frames
    /// in order; MapsMain shows the layer's legend. Both come from MapProvider.
    /// </summary>
    public class MapTests
    {
        [Fact]
        public async Task TheLayersComeFromTheTileSeriesListOldestFrameFirst()
        {
            TestHost.Settings();
            // The expected tile URLs share this URL's host, so the provider builds them from it.
            AppServices.Settings.ServerSettings.TileSeriesListUrl = "http://tiles.example/series.xml";
            // Radar frames are listed newest first; the test expects them reordered oldest first,
            // so index 1 is 1400003600000.
            TestHost.Serve("http://tiles.example/series.xml",
                "<tiles offset=\"0\"><radar maxZoom=\"9\" nativeZoom=\"4\">" +
                "<series unixDate=\"1400003600000\" /><series unixDate=\"1400000000000\" /></radar>" +
                "<future_radar_ff maxZoom=\"8\" nativeZoom=\"3\"><series unixDate=\"1400000000000\">" +
                "<ff unixDate=\"1400007200000\" /></series></future_radar_ff></tiles>");

            var layers = await new MapProvider().GetMapLayers();

            Assert.Equal(2, layers.Radar.Count);
            // A radar frame's URL is imgs/radar/u plus its unixDate; maxZoom 9 gives MaxZoom and
            // nativeZoom 4 gives MinZoom.
            Assert.Equal("http://tiles.example/TileServer/imgs/radar/u1400003600000/{quadkey}.png", layers.Radar[1].TileSourceUrl);
            Assert.Equal(9, layers.Radar.MaxZoom);
            Assert.Equal(4, layers.Radar.MinZoom);
            // A future frame's URL joins its series date and then its ff date under
            // ff/future_radar_ff.
            Assert.Equal("http://tiles.example/TileServer/ff/future_radar_ff/u1400000000000/u1400007200000/{quadkey}.png",
                layers.FutureRadar[0].TileSourceUrl);
            // A layer absent from the list comes back empty rather than null.
            Assert.Empty(layers.DewPoint);
        }

        [Fact]
        public void TheLegendFollowsTheLayerAndTheUnits()
        {
            TestHost.Settings();
            // The unit system is saved here and restored in finally because the test changes the
            // shared local settings.
            var units = AppServices.Settings.LocalSettings.Units;
            AppServices.Settings.ServerSettings.MapLegendUrl = "http://legend.example";
            try
            {
                AppServices.Settings.LocalSettings.Units = UnitSystem.Metric;
                // Metric adds a C to the temperature legend; FutureTemp shares the Temperature
                // image with Temp.
                Assert.Equal("http://legend.example/TemperatureC.png", new MapProvider().GetMapLegend(MapLayerType.Temp));
                AppServices.Settings.LocalSettings.Units = UnitSystem.English;
                Assert.Equal("http://legend.example/Temperature.png", new MapProvider().GetMapLegend(MapLayerType.FutureTemp));
                Assert.Equal("http://legend.example/Radar.png", new MapProvider().GetMapLegend(MapLayerType.Radar));
            }
            finally
            {
                AppServices.Settings.LocalSettings.Units = units;
            }
        }

        [Fact]
        public void FramesOfTheSameTimeAreOneInAHashSet()
        {
            var time = new DateTime(2014, 5, 13, 12, 0, 0);
            // Three frames with the same Effective time, with different or no tile URLs, are
            // expected to count as one.
            var frames = new HashSet<MapLayerInfo>
            {
                new MapLayerInfo { Effective = time, TileSourceUrl = "http://tiles.example/a/{quadkey}.png" },
                new MapLayerInfo { Effective = time, TileSourceUrl = "http://tiles.example/b/{quadkey}.png" },
                new MapLayerInfo { Effective = time }
            };

            Assert.Single(frames);
        }
    }
}
