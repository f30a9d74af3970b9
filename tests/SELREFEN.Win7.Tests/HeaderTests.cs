/*
 * Checks that HeaderViewModel shows the viewed place's name, conditions phrase and icon, moves to
 * the next place on NextLocation, and keeps the viewed place's values when another place's load
 * ends late. ServeConditions registers the two answers each place needs. The second test points
 * the data server at a loopback listener that accepts a connection and never answers, so one
 * request stays open while the view changes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Header;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class HeaderTests
    {
        /// <summary>
        /// Serves the observation and the now answer for a key under root; the test expects the
        /// phrase as temp° text and the icon path to end in the wxIcon number, so 71, Sunny, 32
        /// shows as "71° Sunny" with 32.png.
        /// </summary>
        private static void ServeConditions(string key, int temp, string text, int icon, string root = TestHost.Ds2)
        {
            TestHost.Serve(root + "obs_hirad/" + key + ".xml?key=k&locale=" + TestHost.Locale,
                string.Format("<obs><observation><temp>{0}</temp><text>{1}</text><wxIcon>{2}</wxIcon></observation></obs>", temp, text, icon));
            TestHost.Serve(root + "now_hirad/" + key + ".xml?key=k", "<now />");
        }

        [Fact]
        public void TheHeaderShowsTheViewingPlacesConditionsAndMovesToTheNextPlace()
        {
            TestHost.Settings();
            ServeConditions("h1", 71, "Sunny", 32);
            ServeConditions("h2", 50, "Rain", 12);
            var locations = AppServices.Locations;
            using (TestHost.Run(locations))
            {
                // SavedLocations is replaced through OnUi, like the other view changes in these
                // tests.
                TestHost.OnUi(() => locations.SavedLocations = new LocationCollection { TestHost.Loc("h1", "Athens"), TestHost.Loc("h2", "Boston") });
                TestHost.View(locations.SavedLocations[0]);
                var vm = new HeaderViewModel();
                TestHost.OnUi(vm.Load);
                try
                {
                    // Polled because the conditions load asynchronously after Load.
                    TestHost.Until(() => vm.WxPhrase == "71° Sunny");
                    Assert.Equal("Athens, GA", vm.CityName);
                    Assert.Equal("/SELREFEN.Win7.UI;component/Assets/WxIcons/32.png", vm.IconPath);
                    // With two saved places, navigation is expected to be on.
                    Assert.True(vm.EnableNavigation);

                    // NextLocation moves the view from h1 to h2, so the header must follow with
                    // Boston's values.
                    Messenger.Send(new NextLocation());
                    TestHost.Until(() => vm.WxPhrase == "50° Rain");
                    Assert.Equal("Boston, GA", vm.CityName);
                }
                finally
                {
                    // UnLoad runs in finally so a failed wait still unloads the view model.
                    TestHost.OnUi(vm.UnLoad);
                }
            }
        }

        [Fact]
        public void ALatePlacesConditionsDoNotReplaceTheViewedPlaces()
        {
            var server = TestHost.Settings();
            // A server that takes a connection and does not answer: what the cache lacks waits on it.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system choose a free port, read back from LocalEndpoint below.
            silent.Start();
            var root = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
            // Any request under this root that TestHost does not serve goes to the silent
            // listener.
            server.DS2ServerAddress = root;
            ServeConditions("h3", 71, "Sunny", 32, root);
            ServeConditions("h4", 50, "Rain", 12, root);
            TestHost.Serve(root + "ss/h3.xml?key=k", "<ss />");
            TestHost.Serve(root + "ss/h4.xml?key=k", "<ss />");
            // Only h4 gets a wwir answer, so Athens's request for it is the one that reaches the
            // listener and hangs.
            TestHost.Serve(root + "wwir/h4.xml?key=k", "<wwir />");
            var athens = TestHost.Loc("h3", "Athens");
            TestHost.OnUi(() => AppServices.Locations.SavedLocations = new LocationCollection { athens, TestHost.Loc("h4", "Boston") });
            TestHost.View(athens);
            var vm = new HeaderViewModel();
            TestHost.OnUi(vm.Load);
            try
            {
                // Athens's load waits on its rain phrase while Boston's loads from the cache.
                var pending = silent.AcceptTcpClientAsync();
                // Confirms Athens's load is held before the view moves to Boston.
                Assert.True(pending.Wait(TimeSpan.FromSeconds(20)), "no request for the rain phrase");
                TestHost.View(AppServices.Locations.SavedLocations[1]);
                // Boston's values must appear while Athens's request is still open.
                TestHost.Until(() => vm.WxPhrase == "50° Rain");

                // Closed unanswered, the rain phrase fails and Athens's load ends from the cache.
                pending.Result.Close();
                // Gives Athens's failed load time to end; the empty OnUi call then waits behind
                // work already queued on the UI thread.
                Thread.Sleep(1000);
                TestHost.OnUi(() => { });
                // Boston's name, phrase and icon must remain after Athens's late result.
                Assert.Equal(new[] { "Boston, GA", "50° Rain", "/SELREFEN.Win7.UI;component/Assets/WxIcons/12.png" },
                             new[] { vm.CityName, vm.WxPhrase, vm.IconPath });
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
                // Puts the data server address back for later tests before the listener stops.
                server.DS2ServerAddress = TestHost.Ds2;
                silent.Stop();
            }
        }
    }
}
