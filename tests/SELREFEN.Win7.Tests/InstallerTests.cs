/*
 * Checks when the installer service asks for an upgrade: a newer forced version asks once the app
 * is initialized, a newer optional one shows a notification whose click asks with override
 * allowed, the same version or an unfinished first-run wizard asks nothing, and a stop then a
 * start still asks only once. Offer sets the server's version and flags and the local ones before
 * each case.
 */
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Notifications;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;
using Version = SELREFEN.Win7.Models.Installation.Version;

namespace SELREFEN.Win7.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// The server names a version; the program's own is the test assembly's, 1.0.0.
        /// </summary>
        private static void Offer(int major, bool forced, bool wizardCompleted = true)
        {
            // Compared against 1.0.0, major 2 is newer and major 1 is the same version.
            var server = TestHost.Settings();
            server.CurrentVersion = new Version { Major = major, Minor = 0, Build = 0 };
            server.ForceUpgrade = forced;
            AppServices.Settings.LocalSettings.IsFTLWizardCompleted = wizardCompleted;
            AppServices.Settings.LocalSettings.IsUpgrading = false;
        }

        [Fact]
        public void ANewerForcedVersionAsksForTheUpgradeOnceTheAppIsInitialized()
        {
            Offer(2, true);
            // The service must be running to receive AppInitialized; the forced prompt is expected
            // with AllowOverride false.
            using (TestHost.Run(AppServices.Installer))
                Assert.False(TestHost.WaitFor<ShowForcedUpgrade>(() => Messenger.Send(new AppInitialized())).AllowOverride);
        }

        [Fact]
        public void ANewerVersionNotForcedIsOfferedInAPopupThatOpensTheUpgrade()
        {
            Offer(2, false);
            // Not forced, CheckForUpgrade is expected to send a notification window instead of the
            // prompt.
            var popup = TestHost.WaitFor<ShowNotificationWindow>(AppServices.Installer.CheckForUpgrade);
            // NotifyClosed is called on the UI thread, as the popup's Closed handler would call
            // it.
            TestHost.OnUi(popup.NotifyClosed);

            Assert.Equal(NotificationType.Upgrade, popup.NotifyInfo.Type);
            // Clicking the notification is expected to ask with AllowOverride true.
            Assert.True(TestHost.WaitFor<ShowForcedUpgrade>(popup.NotifyInfo.OnNotifyClicked).AllowOverride);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void NoUpgradeIsAskedForTheSameVersionOrBeforeTheWizardEnds(int major, bool wizardCompleted)
        {
            // Forced in both cases, so only the same version or the unfinished wizard keeps the
            // prompt away; Collect listens for 500 ms.
            Offer(major, true, wizardCompleted);
            Assert.Empty(TestHost.Collect<ShowForcedUpgrade>(AppServices.Installer.CheckForUpgrade, 500));
        }

        [Fact]
        public void AfterAStopAndAStartTheUpgradeIsAskedOnce()
        {
            Offer(2, true);
            // The first run is stopped at once; after a second start exactly one prompt is
            // expected, so the stop and start must not double the response.
            TestHost.Run(AppServices.Installer).Dispose();
            using (TestHost.Run(AppServices.Installer))
                Assert.Single(TestHost.Collect<ShowForcedUpgrade>(() => Messenger.Send(new AppInitialized()), 1000));
        }
    }
}
