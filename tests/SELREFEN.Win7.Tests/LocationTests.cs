/*
 * Checks the location service and provider: adding, moving between and removing places with what
 * is written to disk, switching alert places by name, parsing a place search, falling back to the
 * map geocoder when the weather search fails, and DeleteItems on a list with repeats.
 */
using System.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Extensions;
using SELREFEN.Win7.Services.Locations;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class LocationTests
    {
        private static LocationService Locations
        {
            get { return AppServices.Locations; }
        }

        [Fact]
        public void AddNextPreviousAndRemoveMoveTheViewAndAreStored()
        {
            TestHost.Settings();
            using (TestHost.Run(Locations))
            {
                TestHost.OnUi(() =>
                {
                    // Starts with no saved places and no alert places so the lists checked below
                    // come from this test alone.
                    Locations.SavedLocations = new LocationCollection();
                    AppServices.Settings.LocalSettings.AlertLocations.Clear();
                });
                // WaitFor runs the action and returns the LocationAdded message it causes.
                var added = TestHost.WaitFor<LocationAdded>(() => TestHost.OnUi(() => Locations.AddLocation(TestHost.Loc("a"))));
                Assert.Equal("a", added.NewLocation.Key);
                TestHost.OnUi(() => Locations.AddLocation(TestHost.Loc("b")));
                TestHost.OnUi(() => Locations.AddLocation(TestHost.Loc("c")));
                // The last place added becomes the viewed one.
                Assert.Equal("c", Locations.CurrentViewLocation.Key);

                // Next from the last wraps to the first, and Previous wraps back.
                TestHost.WaitFor<ViewLocationUpdated>(() => Messenger.Send(new NextLocation()), m => m.CurrentViewLocation.Key == "a");
                // The predicate skips update messages for other places; from a, Previous wraps
                // back to c.
                TestHost.WaitFor<ViewLocationUpdated>(() => Messenger.Send(new PreviousLocation()), m => m.CurrentViewLocation.Key == "c");

                // Removing the viewed place c is expected to move the view to a.
                var deleted = TestHost.WaitFor<LocationDeleted>(() => TestHost.OnUi(() => Locations.RemoveLocation(Locations.CurrentViewLocation)));
                Assert.Equal("c", deleted.Loc.Key);
                Assert.Equal("a", Locations.CurrentViewLocation.Key);

                // Stored reads back the named JSON file; the saved list, the viewed place and the
                // alert places must each show the removal.
                Assert.Equal(new[] { "a", "b" }, TestHost.Stored<LocationCollection>("SavedLocations.json").Select(o => o.Key));
                // Polled because the viewed place may be written after the removal returns.
                TestHost.Until(() => TestHost.Stored<Location>("ViewingLocation.json").Key == "a");
                // Each added place also got an alert entry, and c's entry left with it.
                Assert.Equal(new[] { "a", "b" }, TestHost.Stored<AppSettings>("LocalSettings.json").AlertLocations.Select(o => o.Location.Key));
            }
        }

        [Fact]
        public void UpdateAlertLocationsSwitchesAlertsByNameAndSaves()
        {
            TestHost.Settings();
            // The service's own list is edited, so the assertions read the same objects after the
            // message is handled.
            var alerts = AppServices.Settings.LocalSettings.AlertLocations;
            alerts.Clear();
            alerts.Add(new AlertLocation { Location = TestHost.Loc("u1", "Athens"), IsActiveAlert = false });
            alerts.Add(new AlertLocation { Location = TestHost.Loc("u2", "Boston"), IsActiveAlert = true });
            var update = new UpdateAlertLocations();
            // Another key and upper case: the test expects matching by name regardless of case, so
            // this switches Athens on.
            update.AddLocations.Add(TestHost.Loc("other key", "ATHENS"));
            update.RemoveLocations.Add(TestHost.Loc("u2", "Boston"));

            using (TestHost.Run(Locations))
                TestHost.WaitFor<UpdateAlertLocations>(() => Messenger.Send(update));

            // Athens is now on and Boston off, both in memory and in the saved settings.
            Assert.Equal(new[] { true, false }, alerts.Select(o => o.IsActiveAlert));
            Assert.Equal(new[] { true, false }, TestHost.Stored<AppSettings>("LocalSettings.json").AlertLocations.Select(o => o.IsActiveAlert));
        }

        [Fact]
        public async Task ALocationSearchIsParsed()
        {
            TestHost.Settings();
            // The test expects type 1 to read as LocationType.City and the name and state to join
            // as "Atlanta, GA".
            TestHost.Serve(TestHost.Ds2 + "locsearch/Atlanta.xml?key=k&locale=" + TestHost.Locale,
                "<locations><location key=\"30303\" type=\"1\" countryCode=\"US\"><name>Atlanta</name><state>GA</state>" +
                "<countryName>United States</countryName><lat>33.75</lat><lng>-84.39</lng><tz>-5</tz><zip>30303</zip></location></locations>");

            var found = (await new LocationProvider().LocationSearch("Atlanta")).Single();

            Assert.Equal("30303", found.Key);
            Assert.Equal("Atlanta, GA", found.FormattedName);
            Assert.Equal(33.75, found.Latitude);
            Assert.Equal(-5, found.TZ);
            Assert.Equal(LocationType.City.ToString(), found.TypeDescription);
        }

        /// <summary>
        /// Serves one map geocoder hit for the search text and the weather data service's place
        /// at its point.
        /// </summary>
        private static void ServeGeocoderHit(string city, string lat, string lng, string key)
        {
            // The geocoder key b set here appears in the geocoder query below.
            TestHost.Settings().BingApiKey = "b";
            // The culture parameter is the current UI culture's name, so the test builds the URL
            // the same way the provider must.
            TestHost.Serve("http://dev.virtualearth.net/REST/v1/Locations?output=xml&query=" + city + "&key=b&culture=" + System.Globalization.CultureInfo.CurrentUICulture.Name,
                "<Response xmlns=\"http://schemas.microsoft.com/search/local/ws/rest/v1\"><ResourceSets><ResourceSet><Resources>" +
                "<Location><Name>" + city + ", GA</Name><Point><Latitude>" + lat + "</Latitude><Longitude>" + lng + "</Longitude></Point><EntityType>PopulatedPlace</EntityType></Location>" +
                "</Resources></ResourceSet></ResourceSets></Response>");
            // The weather service's place at the geocoded point supplies the key of the result.
            TestHost.Serve(TestHost.Ds2 + "loc/get.xml?key=k&lat=" + lat + "&lng=" + lng + "&locale=" + TestHost.Locale,
                "<loc><location key=\"" + key + "\" type=\"4\" countryCode=\"US\"><name>" + city + "</name><state>GA</state></location></loc>");
        }

        [Fact]
        public async Task WhenTheWeatherSearchFailsTheMapGeocoderIsAsked()
        {
            // No search answer is served for Macon, so the weather search fails and the geocoder
            // hit is expected instead.
            ServeGeocoderHit("Macon", "32.84", "-83.63", "31201");

            var found = (await new LocationProvider().LocationSearch("Macon")).Single();

            Assert.Equal("31201", found.Key);
            Assert.Equal("Macon, GA", found.Name);
            // The type description comes from the geocoder's EntityType, not from the weather
            // place's type.
            Assert.Equal("PopulatedPlace", found.TypeDescription);
        }

        [Fact]
        public async Task WhenTheWeatherSearchFindsNothingAndTheKeyLookupFailsTheMapGeocoderIsAsked()
        {
            ServeGeocoderHit("Valdosta", "30.83", "-83.28", "31601");
            // The search answers with no places and the key lookup is not served, so the
            // geocoder's place is expected.
            TestHost.Serve(TestHost.Ds2 + "locsearch/Valdosta.xml?key=k&locale=" + TestHost.Locale, "<locations/>");

            var found = (await new LocationProvider().LocationSearch("Valdosta")).Single();

            Assert.Equal("31601", found.Key);
        }

        [Fact]
        public void DeleteItemsRemovesOneSavedLocationPerItemGiven()
        {
            var a = TestHost.Loc("a");
            var locs = new LocationCollection { a, TestHost.Loc("b"), a };

            // One a given removes one a, the first, leaving b and then the later a.
            locs.DeleteItems(new[] { a });

            Assert.Equal(new[] { "b", "a" }, locs.Select(o => o.Key));
        }
    }
}
