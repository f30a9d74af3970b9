/*
 * Tests the weather service, the observation provider and the unit handling of current conditions
 * against data served by TestHost. ServeWeather registers the observation, nowcast, hourly, daily
 * and severe responses for one location key, with values in English units. The service tests
 * register for the messages they expect, run AppServices.Weather, trigger it by a view change or a
 * unit change, then read each message. The remaining tests call ObservationProvider,
 * CurrentCondition.SwitchScale and WeatherService.IsPrecipCode directly. The units and the data
 * server address are put back in finally blocks by the tests that change them.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class WeatherTests
    {
        /// <summary>
        /// Serves the current conditions, hourly, daily and severe data of a location in the units
        /// the data server sends (English).
        /// </summary>
        private static void ServeWeather(string key)
        {
            // Every request carries key=k; locale is added to all but the nowcast, and the severe
            // request puts details=true first.
            var q = ".xml?key=k";
            var locale = "&locale=" + TestHost.Locale;
            TestHost.Serve(TestHost.Ds2 + "obs_hirad/" + key + q + locale, "<obs><observation key=\"" + key + "\"><temp>72</temp><wxIcon>30</wxIcon><text>Partly Cloudy</text></observation></obs>");
            TestHost.Serve(TestHost.Ds2 + "now_hirad/" + key + q, "<now/>");
            // 48 hours are requested and one hourly forecast is served.
            TestHost.Serve(TestHost.Ds2 + "hf/" + key + q + "&hours=48" + locale, "<hf><hourlyforecast><dateTime>1700000000</dateTime><temp>70</temp><icon>11</icon></hourlyforecast></hf>");
            // Days 0 to 9 are requested and one day is served.
            TestHost.Serve(TestHost.Ds2 + "df/" + key + q + "&day=0,1,2,3,4,5,6,7,8,9" + locale, "<df><forecast><validDate>1700000000</validDate><maxTemp>75</maxTemp><minTemp>60</minTemp><day><icon>32</icon><phrase>Sunny</phrase></day></forecast></df>");
            TestHost.Serve(TestHost.Ds2 + "svr/" + key + ".xml?details=true&key=k" + locale, "<svr><alert><severity>1</severity><description>Tornado Warning</description></alert></svr>");
        }

        [Fact]
        public void AViewChangeSendsEachWeatherMessageForTheViewingLocation()
        {
            var server = TestHost.Settings();
            server.TileSeriesListUrl = "http://tiles.test/series.xml";
            // One radar series is listed, so one radar layer is expected.
            TestHost.Serve(server.TileSeriesListUrl, "<tiles offset=\"0\"><radar maxZoom=\"9\" nativeZoom=\"6\"><series unixDate=\"1700000000000\"/></radar></tiles>");
            ServeWeather("w1");
            // With no alert locations, w1 is covered only as the viewing location.
            AppServices.Settings.LocalSettings.AlertLocations.Clear();
            // Each awaited message is registered before the service runs, and filtered to w1 where
            // it names a location.
            var obs = TestHost.Next<ObsUpdated>(m => m.Location.Key == "w1");
            var hourly = TestHost.Next<HourlyUpdated>(m => m.Location.Key == "w1");
            var daily = TestHost.Next<DailyUpdated>(m => m.Location.Key == "w1");
            var severe = TestHost.Next<SevereWxUpdated>(m => m.Location.Key == "w1");
            var seasonal = TestHost.Next<SeasonalUpdated>(m => m.Loc.Key == "w1");
            var maps = TestHost.Next<MapLayersUpdated>();

            using (TestHost.Run(AppServices.Weather))
            {
                // The view change to w1 is what starts the fetches.
                TestHost.View(TestHost.Loc("w1"));

                var o = TestHost.Get(obs);
                var h = TestHost.Get(hourly);
                var d = TestHost.Get(daily);
                var s = TestHost.Get(severe);
                TestHost.Get(seasonal);
                // Each message marks w1 as the viewing location.
                Assert.True(o.IsViewingLocation && h.IsViewingLocation && d.IsViewingLocation && s.IsViewingLocation);
                Assert.Equal(72, o.Obs.Temp);
                Assert.Equal(11, h.Hourly.Single().IconCode);
                // The single hourly forecast is also the single entry of its day in HourlyByDay.
                Assert.Equal(h.Hourly.Single(), h.HourlyByDay.Single().HourlyForecastCollection.Single());
                Assert.Equal("Sunny", d.Daily.Single().DayWx.Phrase);
                Assert.Equal("Tornado Warning", s.SevereWx.Single().Description);
                Assert.Single(TestHost.Get(maps).Layers.Radar);
            }
        }

        [Fact]
        public void AUnitChangeRefreshesInTheNewUnitsAndCoversTheAlertLocations()
        {
            TestHost.Settings();
            ServeWeather("w2");
            ServeWeather("w3");
            var alerts = AppServices.Settings.LocalSettings.AlertLocations;
            alerts.Clear();
            // Both locations are alert locations, and w2 is also the viewed one.
            alerts.Add(new AlertLocation { Location = TestHost.Loc("w2") });
            alerts.Add(new AlertLocation { Location = TestHost.Loc("w3") });
            TestHost.View(TestHost.Loc("w2"));
            // Set to Metric before the service runs, so the first messages are already converted.
            AppServices.Settings.LocalSettings.Units = UnitSystem.Metric;
            try
            {
                using (TestHost.Run(AppServices.Weather))
                {
                    var obs = TestHost.Next<ObsUpdated>();
                    var other = TestHost.Next<HourlyUpdated>(m => m.Location.Key == "w3");
                    // The units are announced again by message, and hourly messages are collected
                    // for 1000 after it.
                    var hourly = TestHost.Collect<HourlyUpdated>(() => Messenger.Send(new UnitSystemUpdated()), 1000);

                    // 72 in English units becomes 22 in Metric: (72 - 32) × 5 / 9 = 22.2, shown as
                    // 22.
                    Assert.Equal(22, TestHost.Get(obs).Obs.Temp);
                    // w3 is fetched as an alert location, not as the viewed one.
                    Assert.False(TestHost.Get(other).IsViewingLocation);
                    // Exactly one refreshed hourly message is for w2 as the viewing location.
                    Assert.Single(hourly, m => m.Location.Key == "w2" && m.IsViewingLocation);
                }
            }
            finally
            {
                // Restores English, which the values served by other tests assume.
                AppServices.Settings.LocalSettings.Units = UnitSystem.English;
            }
        }

        [Fact]
        public async Task ABadNowcastIsFetchedAgainOnTheNextCall()
        {
            var server = TestHost.Settings();
            using (var web = new LoopbackServer())
            {
                // Requests go to the loopback server, whose responses below are keyed by path.
                server.DS2ServerAddress = web.Root;
                try
                {
                    web.Responses["/obs/w4.xml"] = Encoding.UTF8.GetBytes("<obs><observation key=\"w4\"><temp>72</temp></observation></obs>");
                    web.Responses["/now_hirad/w4.xml"] = Encoding.UTF8.GetBytes("<now><hiradNowcast><phrase>Light Snow</phrase><snowfall>1</snowfall></hiradNowcast></now>");
                    // A bad answer of the nowcast, cached as any answer is.
                    TestHost.Serve(web.Root + "now_hirad/w4.xml?key=k", "Service Unavailable");
                    var provider = new ObservationProvider();

                    // The first call meets the bad nowcast answer and gives a condition with no
                    // Key.
                    Assert.Null((await provider.GetCurrentCondition(TestHost.Loc("w4"), false, UnitSystem.English)).Key);
                    // The second call, with the same arguments, must not reuse that answer; it
                    // gets the loopback's observation and nowcast.
                    var obs = await provider.GetCurrentCondition(TestHost.Loc("w4"), false, UnitSystem.English);

                    Assert.Equal("w4", obs.Key);
                    // The phrase comes from the nowcast, not from the observation.
                    Assert.Equal("Light Snow", obs.Phrase);
                }
                finally
                {
                    // Restored because the server address is part of the shared settings.
                    server.DS2ServerAddress = TestHost.Ds2;
                }
            }
        }

        [Fact]
        public void AnObservationSwitchedToMetricAndBackKeepsItsValuesAndLabelsTheirUnits()
        {
            // Values are in English units: visibility 10, pressure 29.92 and a gust of 20 set
            // below.
            var c = new CurrentCondition { Visibility = 10, Pressure = 29.92 };
            c.Wind.Gust = 20;
            var unreported = new CurrentCondition();
            c.SwitchScale(UnitSystem.Metric);
            // A condition with nothing set is switched too, and its visibility stays null.
            unreported.SwitchScale(UnitSystem.Metric);

            // 10 miles is about 16.09 km, shown as 16 km; the gust of 20 is about 32.19 after
            // conversion, shown as gusting to 32 km.
            Assert.Equal("16 km", c.FormattedVisibility);
            Assert.Equal("gusting to 32 km", c.FormattedWindGust);
            Assert.Null(unreported.Visibility);
            c.SwitchScale(UnitSystem.English);
            // Switching back gives the exact starting pressure, so the stored value is not rounded
            // on the way.
            Assert.Equal(29.92, c.Pressure);
        }

        /// <summary>
        /// The cases sit on either side of edges of the codes IsPrecipCode accepts: 18 and 19, 35
        /// to 37, 43 to 45, 47 and 48, with 0 as the lowest code.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(18, true)]
        [InlineData(19, false)]
        [InlineData(35, true)]
        [InlineData(36, false)]
        [InlineData(37, true)]
        [InlineData(43, true)]
        [InlineData(44, false)]
        [InlineData(45, true)]
        [InlineData(47, true)]
        [InlineData(48, false)]
        public void PrecipCodesAreThoseThemeServiceShowsAsStormRainIceOrSnow(int code, bool precip)
        {
            // The static check is called directly, without starting any service.
            Assert.Equal(precip, WeatherService.IsPrecipCode(code));
        }
    }
}
