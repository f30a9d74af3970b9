using System.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Services;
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
            TestHost.Settings();
            var loc = TestHost.Loc("now");
            TestHost.Serve(TestHost.Ds2 + "obs_hirad/now.xml?key=k&locale=" + TestHost.Locale,
                           "<obs><observation><temp>71</temp><text>Sunny</text><wxIcon>32</wxIcon><humid>40</humid></observation></obs>");
            TestHost.Serve(TestHost.Ds2 + "now_hirad/now.xml?key=k", "<now />");
            TestHost.Serve(TestHost.Ds2 + "moon/now.xml?key=k&day=1", "<moon><moonData><moonData><phrase>Full Moon</phrase></moonData></moonData></moon>");

            var provider = new ObservationProvider();
            var condition = await provider.GetCurrentCondition(loc, true, AppServices.Settings.LocalSettings.Units);
            var phases = await provider.GetMoonPhase(loc, 1);

            Assert.Equal(new object[] { 71, "Sunny", 32, 40 }, new object[] { condition.Temp, condition.Text, condition.IconCode, condition.Humidity });
            Assert.Equal("Full Moon", phases.Single().Phrase);
        }
    }
}
