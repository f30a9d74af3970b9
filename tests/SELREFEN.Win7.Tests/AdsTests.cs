/*
 * Checks the advertising service and the VAST parser against answers registered with
 * TestHost.Serve before the code asks for them. The first test sends a SettingsInitialized message
 * and expects the service to fetch and parse its JSON config, then build banner URLs from it. The
 * other two feed VAST XML: a clip's inline answer must yield the video file, duration,
 * click-through, beacons and companion image, and a wrapper must be followed to the inline ad it
 * names, with click trackers from both kept. TestHost.Settings() returns the server settings that
 * a test then edits.
 */
using System.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Ads;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Ads;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class AdsTests
    {
        /// <summary>
        /// One linear creative shared by both VAST tests: a 15-second duration, one start tracker,
        /// a click-through, a click tracker and two mp4 files of height 360 and 1080, of which the
        /// tests expect the 1080 one to be picked.
        /// </summary>
        private const string Linear =
            "<Linear><Duration>00:00:15</Duration><TrackingEvents><Tracking event=\"start\">http://ad.test/start</Tracking></TrackingEvents>" +
            "<VideoClicks><ClickThrough>http://ad.test/go</ClickThrough><ClickTracking>http://ad.test/click</ClickTracking></VideoClicks>" +
            "<MediaFiles><MediaFile type=\"video/mp4\" height=\"360\">http://ad.test/360.mp4</MediaFile><MediaFile type=\"video/mp4\" height=\"1080\">http://ad.test/1080.mp4</MediaFile></MediaFiles></Linear>";

        [Fact]
        public void TheAdConfigIsParsedWhenTheSettingsArrive()
        {
            var server = TestHost.Settings();
            server.AdvertisingConfig = "http://ads.test/config.json";
            TestHost.Serve(server.AdvertisingConfig,
                "{\"adUnitPrefixes\":[{\"region\":\"US\",\"language\":\"en\",\"adUnitPrefix\":\"/7/desk\"}]," +
                "\"adSlots\":[{\"slotName\":\"hourly\",\"adUnitSuffix\":\"main\",\"requiresAdRefresh\":true,\"parameters\":[{\"name\":\"pos\",\"value\":\"top\"}]}]," +
                "\"gpt_url\":{\"adurl\":\"http://ad.test/gpt\",\"videoadurl\":\"http://ad.test/vast\",\"umuri\":\"http://ad.test/um\"}}");
            // Cleared so the wait below can only end on a config parsed from the JSON served here,
            // not on one left by an earlier test.
            AppServices.Advertisements.Config = null;

            // TestHost.Run keeps the service started for the using block, so the message has to be
            // sent inside it.
            using (TestHost.Run(AppServices.Advertisements))
            {
                // Sent as SettingsService sends it, which here would first replace the server
                // settings with the defaults.
                Messenger.Send(new SettingsInitialized { ServerSettings = server, LocalSettings = AppServices.Settings.LocalSettings });
                // Polled because the config is fetched and parsed asynchronously after the
                // message.
                TestHost.Until(() => AppServices.Advertisements.Config != null);
            }

            var config = AppServices.Advertisements.Config;
            // The JSON names map onto differently named properties: adurl to AdParams, videoadurl
            // to VideoAdParams, umuri to UnicornParams, and requiresAdRefresh to RequiresRefresh.
            Assert.Equal("US en /7/desk", string.Join(" ", config.Region, config.Language, config.AdUnitPrefix));
            Assert.Equal("http://ad.test/gpt http://ad.test/vast http://ad.test/um", string.Join(" ", config.AdParams, config.VideoAdParams, config.UnicornParams));
            var slot = config.AdSlots.Single();
            Assert.Equal("hourly main True", string.Join(" ", slot.SlotName, slot.AdUnitSuffix, slot.RequiresRefresh));
            Assert.Equal("pos=top", slot.Parameters.Select(p => p.Name + "=" + p.Value).Single());

            // The banner of a page is the slot of the same name, whatever its case.
            Assert.Equal("http://ad.test/gpt?adunit=%2F7%2Fdeskmain&pos=top", AppServices.Advertisements.GetBannerAdUrl(AdSlotTypes.Hourly));
            // The expected Hourly URL is AdParams plus adunit, which is prefix /7/desk joined to
            // suffix main and percent-encoded as %2F7%2Fdeskmain, then pos=top from the slot's
            // parameters; Maps names no slot in the config, so null is expected.
            Assert.Null(AppServices.Advertisements.GetBannerAdUrl(AdSlotTypes.Maps));
        }

        [Fact]
        public async Task TheVideoAdOfAClipIsReadFromItsVastAnswer()
        {
            TestHost.Settings();
            // Set directly instead of through settings; for clip 42 the served URL is
            // VideoAdParams with &clipid=42 added, so GetVideoAd must build exactly that string to
            // get this answer.
            AppServices.Advertisements.Config = new Models.Ads.AdConfig { VideoAdParams = "http://ad.test/vast?sz=640" };
            TestHost.Serve("http://ad.test/vast?sz=640&clipid=42",
                "<VAST><Ad><InLine><Impression>http://ad.test/seen</Impression><Creatives><Creative>" + Linear +
                "<CompanionAds><Companion><StaticResource>http://ad.test/side.png</StaticResource></Companion></CompanionAds>" +
                "</Creative></Creatives></InLine></Ad></VAST>");

            var ad = await new AdsProvider().GetVideoAd(42);

            // Of the two media files, the one of height 1080 is expected.
            Assert.Equal("http://ad.test/1080.mp4", ad.VideoAdUrl);
            // The Duration text 00:00:15 comes back as 15 seconds.
            Assert.Equal(15, ad.Duration.TotalSeconds);
            Assert.Equal("http://ad.test/go", ad.ClickThruUrl);
            Assert.Equal("http://ad.test/seen", ad.Beacons.ImpressionUrl.Single());
            Assert.Equal("http://ad.test/start", ad.Beacons.StartUrl.Single());
            Assert.Equal("http://ad.test/side.png", ad.CompanionAd.AdUrl);
        }

        [Fact]
        public async Task AWrapperIsFollowedToItsAdAndBothClicksAreTracked()
        {
            TestHost.Settings();
            TestHost.Serve("http://ad.test/inline", "<VAST><Ad><InLine><Creatives><Creative>" + Linear + "</Creative></Creatives></InLine></Ad></VAST>");
            var wrapper = "<VAST><Ad><Wrapper><VASTAdTagURI>http://ad.test/inline</VASTAdTagURI><Creatives><Creative><Linear>" +
                "<VideoClicks><ClickTracking>http://ad.test/wrapper-click</ClickTracking></VideoClicks></Linear></Creative></Creatives></Wrapper></Ad></VAST>";

            // The wrapper's VASTAdTagURI points at the inline answer served above, so parsing has
            // to fetch it to reach the media file.
            var ad = await new Services.Ads.VastHelpers.VastParser().ParseVastResponse(wrapper);

            Assert.Equal("http://ad.test/1080.mp4", ad.VideoAdUrl);
            // Trackers come in order: the wrapper's first, then the inline ad's.
            Assert.Equal(new[] { "http://ad.test/wrapper-click", "http://ad.test/click" }, ad.ClickTracking);
        }
    }
}
