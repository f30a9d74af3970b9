using System;
using SELREFEN.Win7.Models.Backgrounds;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class StartTests
    {
        /// <summary>
        /// A launch after the wizard: the services of the start, in the App's order (the pipe
        /// server aside: Mono cannot stop it while it waits), initialize the settings, then the
        /// locations, then the background, which the App answers with AppInitialized.
        /// </summary>
        [Fact]
        public void ALaunchAfterTheWizardRunsFromSettingsToTheBackground()
        {
            TestHost.Settings();
            AppServices.Settings.LocalSettings.IsFTLWizardCompleted = true;
            // The theme a first launch keeps, which the built-in theme list holds.
            AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.Default;
            AppServices.Settings.SaveLocalSettings();
            AppServices.Locations.CurrentViewLocation = TestHost.Loc("start");
            AppServices.Locations.SaveToDisk();
            var settings = TestHost.Next<SettingsInitialized>();
            var locations = TestHost.Next<LocationsInitialized>();
            var background = TestHost.Next<BackgroundInitialized>();

            IDisposable services = null;
            var launches = TestHost.Collect<FirstTimeLaunch>(() =>
            {
                TestHost.OnUi(AppServices.BackgroundThemes.Start);
                services = TestHost.Run(AppServices.Installer, AppServices.Locations, AppServices.Settings);
                TestHost.Get(settings);
                TestHost.Get(locations);
                TestHost.Get(background);
            }, 0);

            using (services)
            {
                Assert.Empty(launches);
                Assert.Equal("start", AppServices.Locations.CurrentViewLocation.Key);
            }
            TestHost.OnUi(AppServices.BackgroundThemes.Stop);
        }
    }
}
