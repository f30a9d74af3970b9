using System.IO;
using SELREFEN.Win7.Models.Backgrounds;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class ThemeTests
    {
        /// <summary>
        /// Offers a one-image theme from the server and returns the folder it is kept in.
        /// </summary>
        private static string Offer(ThemeType type, string url)
        {
            var theme = new BkgTheme { Type = type, TriggerType = ThemeTrigger.InitOnly };
            theme.Images.Add(new BkgImage { ImageName = "1.jpg", Url = url });
            TestHost.Settings().BkgThemes = new BkgThemeCollection { new BkgTheme(), theme };
            AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.Default;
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
                web.Responses["/cats/1.jpg"] = new byte[] { 1, 2, 3 };
                var dir = Offer(ThemeType.Cats, web.Root + "cats/1.jpg");
                TestHost.OnUi(AppServices.BackgroundThemes.Start);
                try
                {
                    using (TestHost.Run(AppServices.FileDownloader))
                    {
                        var status = TestHost.Next<BackgrndDownloadStatus>();
                        var shown = TestHost.WaitFor<BackgroundImageUpdated>(() => Messenger.Send(new ChangeTheme { NewTheme = ThemeType.Cats }), m => m.NewImage.ImageName == "1.jpg");

                        var done = TestHost.Get(status);
                        Assert.False(done.DownloadFailed);
                        Assert.Equal(1, done.TotaldwnldRequests);
                        Assert.Equal(Path.Combine(dir, "1.jpg"), shown.NewImage.Url);
                        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(shown.NewImage.Url));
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
                Offer(ThemeType.Dogs, web.Root + "dogs/1.jpg");
                // Start shows the default image; the test watches what comes after it.
                TestHost.WaitFor<BackgroundImageUpdated>(() => TestHost.OnUi(AppServices.BackgroundThemes.Start));
                try
                {
                    using (TestHost.Run(AppServices.FileDownloader))
                    {
                        BackgrndDownloadStatus status = null;
                        var shown = TestHost.Collect<BackgroundImageUpdated>(
                            () => status = TestHost.WaitFor<BackgrndDownloadStatus>(() => Messenger.Send(new ChangeTheme { NewTheme = ThemeType.Dogs })),
                            1000);

                        Assert.True(status.DownloadFailed);
                        Assert.Empty(shown);
                        Assert.Equal(ThemeType.Default, AppServices.Settings.LocalSettings.BkgThemeType);
                    }
                }
                finally
                {
                    TestHost.OnUi(AppServices.BackgroundThemes.Stop);
                }
            }
        }
    }
}
