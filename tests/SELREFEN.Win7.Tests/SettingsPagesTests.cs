/*
 * Switches the weather alert of one of two saved locations off and on through the location-alerts
 * view model, reading the settings back after a restart each time to check that the change was
 * saved and touched only that location.
 */
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.UI.Controls.Settings.LocationAlerts;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class SettingsPagesTests
    {
        [Fact]
        public void AnAlertSwitchesOffAndOnForOnePlaceAndIsSaved()
        {
            var atlanta = new Location {Key = "USGA0028", City = "Atlanta", State = "GA", CountryCode = "US"};
            var boston = new Location {Key = "USMA0046", City = "Boston", State = "MA", CountryCode = "US"};
            TestHost.Restart().AlertLocations = new AlertLocationCollection {new AlertLocation {Location = atlanta}, new AlertLocation {Location = boston}};
            var vm = new LocationAlertsViewModel();
            vm.Load();

            vm.WeatherAlertOffCmd.Execute(atlanta);
            var saved = TestHost.Restart().AlertLocations;
            // Boston was never switched and is active, so an alert location is active by default.
            Assert.False(saved[0].IsActiveAlert);
            Assert.True(saved[1].IsActiveAlert);

            vm.WeatherAlertOnCmd.Execute(atlanta);
            Assert.True(TestHost.Restart().AlertLocations[0].IsActiveAlert);
        }
    }
}
