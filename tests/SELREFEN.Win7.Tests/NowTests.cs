using System.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// NowViewModel holds WPF types, which Mono cannot load: its jobs are tested at the calls it makes.
    /// </summary>
    public class NowTests
    {
        [Fact]
        public async Task TheNowPageGetsThePlacesConditionsAndMoonPhase()
        {
            var loc = Forecasts.Place("now");
            TestHost.Serve(Forecasts.Url("obs_hirad", loc, "&locale=" + Forecasts.Locale),
                           "<obs><observation><temp>71</temp><text>Sunny</text><wxIcon>32</wxIcon><humid>40</humid></observation></obs>");
            TestHost.Serve(Forecasts.Url("now_hirad", loc, ""), "<now />");
            TestHost.Serve(Forecasts.Url("moon", loc, "&day=1"), "<moon><moonData><moonData><phrase>Full Moon</phrase></moonData></moonData></moon>");

            var provider = new ObservationProvider();
            var condition = await provider.GetCurrentCondition(loc, true, AppServices.Settings.LocalSettings.Units);
            var phases = await provider.GetMoonPhase(loc, 1);

            Assert.Equal(new object[] { 71, "Sunny", 32, 40 }, new object[] { condition.Temp, condition.Text, condition.IconCode, condition.Humidity });
            Assert.Equal("Full Moon", phases.Single().Phrase);
        }

        [Fact]
        public void TurningAlertsOffForAPlaceKeepsItListedButNotActive()
        {
            // NowViewModel shows the toggle on only for an active alert location: every saved place is listed.
            var loc = Forecasts.Place("toggle");
            TestHost.OnUi(() =>
            {
                Forecasts.Alert(new AlertLocation { Location = loc });
                AppServices.Locations.Start();
            });
            try
            {
                var off = new UpdateAlertLocations();
                off.RemoveLocations.Add(loc);
                Messenger.Send(off);

                // Single: the place stays listed; only its flag goes off.
                Forecasts.WaitUntil(() => !AppServices.Settings.LocalSettings.AlertLocations.Single(o => o.Location.Key == loc.Key).IsActiveAlert);
            }
            finally
            {
                TestHost.OnUi(AppServices.Locations.Stop);
            }
        }
    }
}
