/*
 * Checks that the metrics service, once settings are reported initialized, reads a metrics config
 * served through the cache, fills the app-launch beacon's placeholders and requests the beacon
 * from a local HTTP server.
 */
using System.Linq;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class MetricsTests
    {
        [Fact]
        public void TheLaunchBeaconIsFilledFromTheMetricsConfig()
        {
            var server = TestHost.Settings();
            server.MetricConfig = "http://metrics.test/config.xml";
            using (var web = new LoopbackServer())
            {
                TestHost.Serve(server.MetricConfig,
                    "<metrics><baseurls><baseurl name=\"b\">" + web.Root + "b?id=%%ID%%&amp;guid=%%APP_GUID%%&amp;loc=%%LOCATION%%&amp;v=%%APP_VERSION%%&amp;x=%%UNKNOWN%%</baseurl></baseurls>" +
                    "<beacons><beacon name=\"AppLaunch\"><url baseurl=\"b\">&amp;c=%%CARRIER%%</url><var name=\"ID\">launch</var></beacon></beacons></metrics>");
                TestHost.View(TestHost.Loc("m1"));
                // Cleared so a config left by an earlier test is not reused; the beacon must come
                // from the one served above.
                AppServices.Metrics.Config = null;

                using (TestHost.Run(AppServices.Metrics))
                {
                    // Sent as SettingsService sends it, which here would first replace the server
                    // settings with the defaults.
                    Messenger.Send(new SettingsInitialized { ServerSettings = server, LocalSettings = AppServices.Settings.LocalSettings });
                    // Polled under the same lock OnRequest takes, since requests are recorded on a
                    // listener thread.
                    TestHost.Until(() => { lock (web.Requests) return web.Requests.Any(); });
                }

                var beacon = web.Requests.Single();
                // Worked example: ID takes the beacon's own var "launch", LOCATION the viewing key
                // m1, APP_VERSION the entry assembly's 1.0.0, the unknown placeholder becomes nl,
                // and CARRIER becomes Desktop; StartsWith leaves the trailing Rdm value free.
                var expected = "/b?id=launch&guid=" + AppServices.Settings.LocalSettings.InstallID + "&loc=m1&v=1.0.0&x=nl&c=Desktop&Rdm=";
                Assert.StartsWith(expected, beacon);
            }
        }
    }
}
