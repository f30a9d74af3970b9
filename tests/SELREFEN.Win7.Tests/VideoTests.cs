/*
 * Tests the video view model and VideoProvider against canned MRSS feeds served through TestHost.
 * Feed and Clip build the XML: a videos root with one video element per title, whose thumbnail and
 * video URLs are made from the title. Load sets the view model's DataParameter, runs Load on the
 * UI thread and returns the first VideoPlay message, so those tests start from a playing clip and
 * call UnLoad afterwards. Other tests cover ShowVideo, the Forecast category built from local,
 * regional and national feeds, search, a broken feed and the VideoCollection cursor.
 */
using System.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Video;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Video;
using SELREFEN.Win7.UI.Controls.Video;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// The video page's view model: the news list from VideoProvider, what plays, and the next clip.
    /// </summary>
    public class VideoTests
    {
        /// <summary>
        /// The news feed is what Load fetches here; the other categories are built from Feeds plus
        /// a category path.
        /// </summary>
        private const string NewsUrl = "http://media.example/multimedia/syndication/news/MRSSAdaptive.xml";
        private const string Feeds = "http://media.example/multimedia/syndication/";

        private static string Feed(params string[] titles)
        {
            // For Feed("One", "Two") the root holds two video elements in that order.
            return "<videos>" + string.Concat(titles.Select(t => Clip(t))) + "</videos>";
        }

        private static string Clip(string title, string more = "")
        {
            return string.Format("<video><clipid>1</clipid><title>{0}</title><thumbnailURL>http://img.example/{0}_122.jpg</thumbnailURL>" +
                "<videoURLs><win8NoAdURL>http://video.example/{0}.mp4</win8NoAdURL></videoURLs>{1}</video>", title, more);
        }

        private static VideoMainViewModel Load(object dataParameter, out VideoPlay first)
        {
            TestHost.Settings();
            var vm = new VideoMainViewModel { DataParameter = dataParameter };
            // The wait is wrapped around Load itself, so the first VideoPlay is not missed.
            first = TestHost.WaitFor<VideoPlay>(() => TestHost.OnUi(vm.Load));
            return vm;
        }

        [Fact]
        public void TheNewsClipsPlayInTurnAsEachOneCompletes()
        {
            TestHost.Serve(NewsUrl, Feed("One", "Two", "Three"));
            VideoPlay first;
            var vm = Load(null, out first);
            try
            {
                // The list keeps the feed's order.
                Assert.Equal(new[] { "One", "Two", "Three" }, vm.VideoList.Select(v => v.Title));
                Assert.Equal("One", first.VideoToPlay.Title);

                // VideoComplete advances play to the next clip in the list.
                var next = TestHost.WaitFor<VideoPlay>(() => Messenger.Send(new VideoComplete()));
                Assert.Equal("Two", next.VideoToPlay.Title);
                // The playing flag moves with the clip: only the second item is marked.
                Assert.True(vm.VideoList[1].IsPlaying);
                Assert.False(vm.VideoList[0].IsPlaying);
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public void AClipShownWhileNothingPlaysIsPlayed()
        {
            var vm = new VideoMainViewModel();
            var clip = new Video { Title = "One", VideoUrl = "http://video.example/One.mp4" };

            // With nothing playing, ShowVideo plays the clip at once, and the same instance
            // becomes NowPlaying.
            var played = TestHost.WaitFor<VideoPlay>(() => TestHost.OnUi(() => vm.ShowVideo(clip)));

            Assert.Same(clip, played.VideoToPlay);
            Assert.Same(clip, vm.NowPlaying);
        }

        [Fact]
        public void AClipOpenedFromAPromoPlaysFirstAndIsListedOnce()
        {
            TestHost.Serve(NewsUrl, Feed("One", "Two", "Three"));
            VideoPlay first;
            // The promo clip is passed as DataParameter and shares its title and URL with the
            // feed's third clip.
            var vm = Load(new Video { Title = "Three", VideoUrl = "http://video.example/Three.mp4" }, out first);
            // Unloaded at once; the asserts read the state that Load left.
            TestHost.OnUi(vm.UnLoad);

            Assert.Equal("Three", first.VideoToPlay.Title);
            // The promo clip leads, and the feed's copy of Three is not listed again.
            Assert.Equal(new[] { "Three", "One", "Two" }, vm.VideoList.Select(v => v.Title));
        }

        [Fact]
        public void AMarketWithoutALocalClipGetsTheRegionalAndNationalForecasts()
        {
            TestHost.Serve(NewsUrl, Feed("News"));
            // The only local clip is tagged dma 501, while the location below has 524, so no local
            // clip matches.
            TestHost.Serve(Feeds + "top100locals/MRSSAdaptive.xml", "<videos>" + Clip("Elsewhere", "<dma>501</dma>") + "</videos>");
            TestHost.Serve(Feeds + "regionals/MRSSAdaptive.xml",
                "<videos>" + Clip("Southeast", "<region>SE</region>") + Clip("Northwest", "<region>NW</region>") + "</videos>");
            TestHost.Serve(Feeds + "nationalforecasts/MRSSAdaptive.xml", Feed("Nation"));
            var loc = TestHost.Loc("30339");
            // DmaID and RGN4 choose the local and regional clips; RGN4 SE matches Southeast and
            // not Northwest.
            loc.DmaID = 524;
            loc.RGN4 = "SE";
            TestHost.View(loc);
            VideoPlay first;
            var vm = Load(null, out first);
            try
            {
                // Changing to the Forecast category loads the forecast feeds and plays the first
                // clip of the new list.
                var played = TestHost.WaitFor<VideoPlay>(() => TestHost.OnUi(() => vm.ChangeCategoryCmd.Execute("Forecast")));

                Assert.Equal("Southeast", played.VideoToPlay.Title);
                // The regional match comes before the national clip, and the unmatched regional
                // and local clips are left out.
                Assert.Equal(new[] { "Southeast", "Nation" }, vm.VideoList.Select(v => v.Title));
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public void FailedLocalAndRegionalFeedsStillGiveTheNationalForecasts()
        {
            TestHost.Serve(NewsUrl, Feed("News"));
            // Bodies that do not parse as feeds make the local and regional parts fail.
            TestHost.Serve(Feeds + "top100locals/MRSSAdaptive.xml", "not a feed");
            TestHost.Serve(Feeds + "regionals/MRSSAdaptive.xml", "not a feed");
            TestHost.Serve(Feeds + "nationalforecasts/MRSSAdaptive.xml", Feed("Nation"));
            TestHost.View(TestHost.Loc("30340"));
            VideoPlay first;
            var vm = Load(null, out first);
            try
            {
                var played = TestHost.WaitFor<VideoPlay>(() => TestHost.OnUi(() => vm.ChangeCategoryCmd.Execute("Forecast")));

                Assert.Equal("Nation", played.VideoToPlay.Title);
                // Only the national clip is left, and it is the one played.
                Assert.Equal(new[] { "Nation" }, vm.VideoList.Select(v => v.Title));
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public async Task ASearchGivesTheMatchingClipsOfTheFeedsThatLoaded()
        {
            TestHost.Settings();
            // Search reads several feeds; here only the news feed parses.
            TestHost.Serve(NewsUrl, "<videos>" + Clip("Storm", "<description>A snow storm ahead</description>") +
                Clip("Sun", "<description>A sunny weekend</description>") + "</videos>");
            TestHost.Serve(Feeds + "top100locals/MRSSAdaptive.xml", "not a feed");
            TestHost.Serve(Feeds + "regionals/MRSSAdaptive.xml", "not a feed");
            TestHost.Serve(Feeds + "ontv/MRSSAdaptive.xml", "not a feed");

            var found = await new VideoProvider().Search("storm");

            // The lowercase query matches the clip titled Storm, whose description also says
            // storm, while Sun matches neither.
            Assert.Equal(new[] { "Storm" }, found.Select(v => v.Title));
        }

        [Fact]
        public void AFailedFeedGivesAnEmptyList()
        {
            TestHost.Settings();
            TestHost.Serve(NewsUrl, "not a feed");
            var vm = new VideoMainViewModel();
            // Load and UnLoad run without waiting for a VideoPlay, since a failed feed gives
            // nothing to play.
            TestHost.OnUi(vm.Load);
            TestHost.OnUi(vm.UnLoad);

            Assert.NotNull(vm.VideoList);
            // The list is kept as an empty collection rather than null.
            Assert.Empty(vm.VideoList);
            Assert.Null(vm.NowPlaying);
        }

        [Fact]
        public void TheCursorStepsBackWithinAListRefilledWithFewerClips()
        {
            var clips = new VideoCollection(new[] { "a", "b", "c" }.Select(u => new Video { VideoUrl = u }));
            // Advancing by three leaves the cursor past the end of the three-clip list.
            clips.NextItems(3);
            clips.Clear();
            clips.Add(new Video { VideoUrl = "d" });

            // After refilling with one clip, stepping back one item returns that clip instead of
            // failing on the old position.
            Assert.Equal("d", clips.PreviousItems(1).Single().VideoUrl);
        }
    }
}
