/*
 * Drives the background theme service and the file downloader end to end against a local HTTP
 * server. Each theme test sets the offered themes and the saved theme type through the shared
 * settings. It then starts the theme service on the UI thread, sends messages such as ChangeTheme
 * or LocationsInitialized, and checks the BackgroundImageUpdated and download status messages that
 * come back. Start is paired with Stop in a finally block in every theme test, because later tests
 * use the same service and settings. The last two tests feed the downloader directly: one through
 * a queue file written to disk before it runs, one through a batch of 400 files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using SELREFEN.Win7.Models.Backgrounds;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Download;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// The theme tests share the AppServices settings and the theme folders beside the executable,
    /// so each one rebuilds the offered theme list before starting the service.
    /// </summary>
    public class ThemeTests
    {
        /// <summary>
        /// Offers a one-image theme from the server and returns the folder it is kept in.
        /// </summary>
        private static string Offer(ThemeType type, string url)
        {
            // InitOnly trigger and one image named 1.jpg at the given URL; the theme's Type also
            // names its folder below.
            var theme = new BkgTheme { Type = type, TriggerType = ThemeTrigger.InitOnly };
            theme.Images.Add(new BkgImage { ImageName = "1.jpg", Url = url });
            // The bare BkgTheme comes first, so the server offers it next to the new one;
            // replacing the whole collection drops themes left by earlier tests.
            TestHost.Settings().BkgThemes = new BkgThemeCollection { new BkgTheme(), theme };
            // Each test starts from the Default theme, so a switch to the offered type is a real
            // change.
            AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.Default;
            // The theme's files live beside the executable under Themes and the type name, e.g.
            // Themes\Cats for ThemeType.Cats; deleting the folder first means a file from an
            // earlier run cannot pass for a fresh download.
            var dir = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Themes", type.ToString());
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            return dir;
        }

        [Fact]
        public void ANewThemeIsDownloadedWithItsStatusThenShown()
        {
            using (var web = new LoopbackServer())
            {
                // The loopback server answers only the paths it has a response for; here
                // /cats/1.jpg returns three bytes, which are checked later on disk.
                web.Responses["/cats/1.jpg"] = new byte[] { 1, 2, 3 };
                var dir = Offer(ThemeType.Cats, web.Root + "cats/1.jpg");
                TestHost.OnUi(AppServices.BackgroundThemes.Start);
                try
                {
                    using (TestHost.Run(AppServices.FileDownloader))
                    {
                        // The download status is asked for before the theme change is sent, and
                        // read with Get only after the image is shown.
                        var status = TestHost.Next<BackgrndDownloadStatus>();
                        // Waits for the image update that names 1.jpg, skipping any other
                        // BackgroundImageUpdated that the start or the change may send.
                        var shown = TestHost.WaitFor<BackgroundImageUpdated>(() => Messenger.Send(new ChangeTheme { NewTheme = ThemeType.Cats }), m => m.NewImage.ImageName == "1.jpg");

                        var done = TestHost.Get(status);
                        Assert.False(done.DownloadFailed);
                        Assert.Equal(1, done.TotalDownloadRequests);
                        // The shown image's Url is the local copy in the theme folder, not the
                        // server address.
                        Assert.Equal(Path.Combine(dir, "1.jpg"), shown.NewImage.Url);
                        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(shown.NewImage.Url));
                        // A successful download leaves the saved theme type switched to Cats.
                        Assert.Equal(ThemeType.Cats, AppServices.Settings.LocalSettings.BkgThemeType);
                    }
                }
                finally
                {
                    TestHost.OnUi(AppServices.BackgroundThemes.Stop);
                }
            }
        }

        [Fact]
        public void AFailedDownloadIsReportedAndTheThemeStays()
        {
            using (var web = new LoopbackServer())
            {
                // No response is set for /dogs/1.jpg, so the download of the offered Dogs theme
                // fails.
                Offer(ThemeType.Dogs, web.Root + "dogs/1.jpg");
                // Start shows the default image; the test watches what comes after it.
                TestHost.WaitFor<BackgroundImageUpdated>(() => TestHost.OnUi(AppServices.BackgroundThemes.Start));
                try
                {
                    using (TestHost.Run(AppServices.FileDownloader))
                    {
                        BackgrndDownloadStatus status = null;
                        // Collects every BackgroundImageUpdated for 1000 after the action, and the
                        // status is awaited inside that action, so an image sent after the failure
                        // is still caught.
                        var shown = TestHost.Collect<BackgroundImageUpdated>(
                            () => status = TestHost.WaitFor<BackgrndDownloadStatus>(() => Messenger.Send(new ChangeTheme { NewTheme = ThemeType.Dogs })),
                            1000);

                        Assert.True(status.DownloadFailed);
                        Assert.Empty(shown);
                        // The failed theme is not saved: the type stays Default.
                        Assert.Equal(ThemeType.Default, AppServices.Settings.LocalSettings.BkgThemeType);
                    }
                }
                finally
                {
                    TestHost.OnUi(AppServices.BackgroundThemes.Stop);
                }
            }
        }

        [Fact]
        public void ASavedThemeTheServerNoLongerOffersLeavesTheDefaultAndInitializes()
        {
            // Only the bare theme is offered, while the saved type below still names Cats.
            TestHost.Settings().BkgThemes = new BkgThemeCollection { new BkgTheme() };
            AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.Cats;
            TestHost.WaitFor<BackgroundImageUpdated>(() => TestHost.OnUi(AppServices.BackgroundThemes.Start));
            try
            {
                var shown = TestHost.Collect<BackgroundImageUpdated>(
                    () => TestHost.WaitFor<BackgroundInitialized>(() => Messenger.Send(new LocationsInitialized())), 500);

                // Exactly one update, to Default.jpg, shows that the unoffered Cats theme falls
                // back instead of being shown.
                Assert.Equal(new[] { "Default.jpg" }, shown.Select(m => m.NewImage.ImageName));
                Assert.Equal("Default.jpg", AppServices.BackgroundThemes.CurrentBkg.ImageName);
            }
            finally
            {
                TestHost.OnUi(AppServices.BackgroundThemes.Stop);
                // Restored because the saved type is shared with later tests.
                AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.Default;
            }
        }

        [Fact]
        public void TheWeatherThemeShowsItsFirstImageForAnIconItHasNoImageFor()
        {
            // The Weather theme is offered with no images of its own.
            TestHost.Settings().BkgThemes = new BkgThemeCollection { new BkgTheme(), new BkgTheme { Type = ThemeType.Weather, TriggerType = ThemeTrigger.InitOnly } };
            AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.Default;
            // The observation for t1 carries wxIcon 99, a code the theme has no image for.
            TestHost.Serve(TestHost.Ds2 + "obs_hirad/t1.xml?key=k&locale=" + TestHost.Locale, "<obs><observation><temp>60</temp><wxIcon>99</wxIcon></observation></obs>");
            TestHost.Serve(TestHost.Ds2 + "wwir/t1.xml?key=k", "<x/>");
            TestHost.Serve(TestHost.Ds2 + "ss/t1.xml?key=k", "<x><riseSet><sunRiseSet><rise>1700000000</rise><set>1700040000</set></sunRiseSet></riseSet></x>");
            TestHost.Serve(TestHost.Ds2 + "now_hirad/t1.xml?key=k", "<now/>");
            // Viewing t1 makes it the location whose weather chooses the image.
            TestHost.View(TestHost.Loc("t1"));
            TestHost.WaitFor<BackgroundImageUpdated>(() => TestHost.OnUi(AppServices.BackgroundThemes.Start));
            try
            {
                var shown = TestHost.WaitFor<BackgroundImageUpdated>(() => Messenger.Send(new ChangeTheme { NewTheme = ThemeType.Weather }));

                // ImageName keeps the {0} placeholder, while the file name in Url has it filled,
                // here with Day.
                Assert.Equal("ThunderStorm{0}.jpg", shown.NewImage.ImageName);
                Assert.Equal("ThunderStormDay.jpg", Path.GetFileName(shown.NewImage.Url));
            }
            finally
            {
                TestHost.OnUi(AppServices.BackgroundThemes.Stop);
                AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.Default;
            }
        }

        /// <summary>
        /// A queue saved at the last stop whose first file has no address: the files after it are
        /// still downloaded.
        /// </summary>
        [Fact]
        public void AQueuedDownloadRunsAfterOneThatCannotStart()
        {
            using (var web = new LoopbackServer())
            {
                web.Responses["/queued.jpg"] = new byte[] { 7 };
                var target = Path.Combine(Path.GetTempPath(), "queued.jpg");
                // Removed first so that the wait below passes only on a new download.
                File.Delete(target);
                // The first entry has an empty SourcePath and cannot start; the second points at
                // the loopback file.
                var queue = new List<DownloadService.DownloadInfo>
                {
                    new DownloadService.DownloadInfo { SourcePath = "", DestinationPath = Path.Combine(Path.GetTempPath(), "none.jpg") },
                    new DownloadService.DownloadInfo { SourcePath = web.Root + "queued.jpg", DestinationPath = target }
                };
                // The queue is written with XmlSerializer to DownloadInfo.json in the disk storage
                // folder beside the executable, standing as the queue saved at the last stop.
                var path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), DiskStorageHelper.DiskStorageFolder, "DownloadInfo.json");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var stream = File.Create(path))
                    new XmlSerializer(queue.GetType()).Serialize(stream, queue);

                // Running the downloader should pick up the saved queue; Until polls until the
                // target exists, with a limit of 5.
                using (TestHost.Run(AppServices.FileDownloader))
                    TestHost.Until(() => File.Exists(target), 5);
            }
        }

        /// <summary>
        /// Files finish on pool threads while the rest are still being queued: every file is
        /// fetched and the batch reports its completion once. (A race: without the queue's lock and
        /// the atomic counts this fails in most runs, not all.)
        /// </summary>
        [Fact]
        public void ABatchOfManyFilesIsFetchedWholeAndCompletesOnce()
        {
            using (var web = new LoopbackServer())
            {
                var dir = Path.Combine(Path.GetTempPath(), "batch");
                // A fresh batch folder, so the count of 400 files below covers only this run.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                var files = new DownloadService.BatchFileCollection();
                for (var i = 0; i < 400; i++)
                {
                    // Each file's body is its index as one byte, which wraps past 255, e.g. 300
                    // gives 44.
                    web.Responses["/b/" + i + ".jpg"] = new byte[] { (byte)i };
                    files.Add(new DownloadService.BatchFile { SourceUrl = web.Root + "b/" + i + ".jpg", TargetPath = Path.Combine(dir, i + ".jpg") });
                }
                // Callbacks arrive on pool threads, so every use of results is locked.
                var results = new List<DownloadService.DownloadState>();
                using (TestHost.Run(AppServices.FileDownloader))
                {
                    // One DownloadFile call under the name many hands over the whole batch, and
                    // each callback records its state.
                    TestHost.OnUi(() => AppServices.FileDownloader.DownloadFile("many", files, s => { lock (results) results.Add(s.State); }));
                    TestHost.Until(() => { lock (results) return results.Count > 0; });
                    // Waits 300 after the first callback so that a second completion report would
                    // arrive before the asserts.
                    Thread.Sleep(300);
                }
                // Assert.Single fails on a second report, and the one state seen must be
                // FileCompleted.
                Assert.Equal(DownloadService.DownloadState.FileCompleted, Assert.Single(results));
                Assert.Equal(400, Directory.GetFiles(dir).Length);
            }
        }
    }
}
