/*
 * Checks that the hourly view model shows 16 of the 48 served hours as two pages of eight, and
 * that HourlyForecast.SwitchScale turns dew point and wind into metric text.
 */
using System.Linq;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.UI.Controls.Hourly;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class HourlyTests
    {
        [Fact]
        public void TheHourlyPageShowsTheFirstSixteenHoursOnTwoPagesOfEight()
        {
            TestHost.Settings();
            // Hour i has temperature i, so each shown value names its hour: page two runs from 8°
            // to 15°.
            var hours = string.Concat(Enumerable.Range(0, 48).Select(i => "<hourlyforecast><temp>" + i + "</temp></hourlyforecast>"));
            TestHost.Serve(TestHost.Ds2 + "hf/hourly.xml?key=k&hours=48&locale=" + TestHost.Locale, "<hf>" + hours + "</hf>");
            TestHost.View(TestHost.Loc("hourly"));

            var vm = new HourlyViewModel();
            TestHost.OnUi(vm.Load);
            TestHost.Until(() => vm.PageTwoItems.Count == 8);
            TestHost.OnUi(vm.UnLoad);

            // Page one must hold exactly hours 0 to 7, in order.
            Assert.Equal(new[] { "0°", "1°", "2°", "3°", "4°", "5°", "6°", "7°" }, vm.PageOneItems.Select(o => o.Temp));
            Assert.Equal(new[] { "8°", "15°" }, new[] { vm.PageTwoItems[0].Temp, vm.PageTwoItems[7].Temp });
        }

        [Fact]
        public void AnHourSwitchedToMetricShowsItsDewPointAndWindInMetricUnits()
        {
            var h = new HourlyForecast { DewPoint = 50 };
            h.Wind.Speed = 10;
            h.Wind.DirectionString = "N";
            // The expected text shows the conversion: 50 degrees becomes 10°C, as (50−32)×5/9 =
            // 10, and speed 10 becomes 16 km, as 10×1.609 is about 16.09, shown whole.
            h.SwitchScale(UnitSystem.Metric);

            Assert.Equal("10°C", h.FormattedDewPoint);
            Assert.Equal("N at 16 km", h.FormattedWind);
        }
    }
}
