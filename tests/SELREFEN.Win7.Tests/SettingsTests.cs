/*
 * Checks the settings service's start and refresh: saved local settings come back at the next
 * start as a new object, an unreadable file yields fresh defaults with a new install ID, and a
 * refresh that fails keeps the loaded server settings. Each test saves again at its end so the
 * next start reads a usable file.
 */
using System.IO;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsAreLoadedAtTheNextStart()
        {
            TestHost.Settings();
            var saved = AppServices.Settings.LocalSettings;
            saved.Units = UnitSystem.Metric;
            saved.CoBrand = "round trip";
            AppServices.Settings.SaveLocalSettings();

            var loaded = TestHost.WaitFor<SettingsInitialized>(() => TestHost.OnUi(AppServices.Settings.Start)).LocalSettings;

            // Start replaces the object rather than updating it, and the service keeps the loaded
            // one.
            Assert.NotSame(saved, loaded);
            Assert.Same(AppServices.Settings.LocalSettings, loaded);
            Assert.Equal(UnitSystem.Metric, loaded.Units);
            Assert.Equal("round trip", loaded.CoBrand);
            Assert.Equal(saved.InstallID, loaded.InstallID);
            // Put back to English and saved, so later starts find the units the tests expect.
            loaded.Units = UnitSystem.English;
            AppServices.Settings.SaveLocalSettings();
        }

        [Fact]
        public void UnreadableSettingsGiveTheDefaults()
        {
            TestHost.Settings();
            var before = AppServices.Settings.LocalSettings;
            before.IsProductionMode = false;
            AppServices.Settings.SaveLocalSettings();
            var path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "DiskStorage", "LocalSettings.json");
            // An unfinished tag, which cannot be read as saved settings.
            File.WriteAllText(path, "<AppSettings");

            var loaded = TestHost.WaitFor<SettingsInitialized>(() => TestHost.OnUi(AppServices.Settings.Start)).LocalSettings;

            // True again, though false was saved, so the defaults replaced the file.
            Assert.True(loaded.IsProductionMode);
            Assert.NotEqual(before.InstallID, loaded.InstallID);
            AppServices.Settings.SaveLocalSettings();
        }

        [Fact]
        public void ARefreshThatCannotReachTheServerKeepsTheLoadedSettings()
        {
            var server = TestHost.Settings();
            // Set after loading; a refresh that reads nothing should leave it as it is.
            server.EULAConfig = "https://config.example/eula.txt";

            // The server cannot be reached here, yet SettingsUpdated is still expected.
            TestHost.WaitFor<SettingsUpdated>(() => TestHost.OnUi(() => AppServices.Settings.RefreshServerSettings(AppServices.Settings.LocalSettings.IsProductionMode)));

            Assert.Equal(TestHost.Ds2, AppServices.Settings.ServerSettings.DS2ServerAddress);
            Assert.Equal("https://config.example/eula.txt", AppServices.Settings.ServerSettings.EULAConfig);
        }
    }
}
