using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;
using Version = SELREFEN.Win7.Models.Installation.Version;

namespace SELREFEN.Win7.Tests
{
    public class StartTests
    {
        /// <summary>
        /// A launch after the wizard: the services start as the App starts them, settings then
        /// locations then the background are initialized, and the AppInitialized the App answers
        /// with reaches the upgrade check.
        /// </summary>
        [Fact]
        public void ALaunchAfterTheWizardRunsFromSettingsToTheUpgradeCheck()
        {
            TestHost.Settings();
            AppServices.Settings.LocalSettings.IsFTLWizardCompleted = true;
            AppServices.Settings.SaveLocalSettings();
            AppServices.Locations.CurrentViewLocation = TestHost.Loc("start");
            AppServices.Locations.SaveToDisk();
            var settings = TestHost.Next<SettingsInitialized>();
            var locations = TestHost.Next<LocationsInitialized>();
            var background = TestHost.Next<BackgroundInitialized>();

            try
            {
                var launches = TestHost.Collect<FirstTimeLaunch>(() =>
                {
                    TestHost.OnUi(AppServices.Start);
                    TestHost.Get(settings);
                    TestHost.Get(locations);
                    TestHost.Get(background);
                }, 0);

                Assert.Empty(launches);
                Assert.Equal("start", AppServices.Locations.CurrentViewLocation.Key);

                var server = AppServices.Settings.ServerSettings;
                server.CurrentVersion = new Version { Major = 2 };
                server.ForceUpgrade = true;
                Assert.False(TestHost.WaitFor<ShowForcedUpgrade>(() => Messenger.Send(new AppInitialized())).AllowOverride);
            }
            finally
            {
                TestHost.OnUi(AppServices.Stop);
            }
        }
    }
}
