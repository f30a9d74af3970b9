using System.Linq;
using SELREFEN.Win7.UI.Controls.Hourly;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class HourlyTests
    {
        [Fact]
        public void TheHourlyPageShowsTheFirstSixteenHoursOnTwoPagesOfEight()
        {
            var loc = Forecasts.Place("hourly");
            var hours = string.Concat(Enumerable.Range(0, 48).Select(i => "<hourlyforecast><temp>" + i + "</temp></hourlyforecast>"));
            TestHost.Serve(Forecasts.Url("hf", loc, "&hours=48&locale=" + Forecasts.Locale), "<hf>" + hours + "</hf>");
            Forecasts.View(loc);

            var vm = new HourlyViewModel();
            TestHost.OnUi(vm.Load);
            Forecasts.WaitUntil(() => vm.PageTwoItems.Count == 8);
            TestHost.OnUi(vm.UnLoad);

            Assert.Equal(new[] { "0°", "1°", "2°", "3°", "4°", "5°", "6°", "7°" }, vm.PageOneItems.Select(o => o.Temp));
            Assert.Equal(new[] { "8°", "15°" }, new[] { vm.PageTwoItems[0].Temp, vm.PageTwoItems[7].Temp });
        }
    }
}
