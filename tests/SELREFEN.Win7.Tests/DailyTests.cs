/*
 * Checks that the daily view model pages a served forecast into two pages of five days from today,
 * and how a day part labels its UV index.
 */
using System;
using System.Linq;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.UI.Controls.Daily;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class DailyTests
    {
        [Fact]
        public void TheDailyPageShowsTenDaysFromTodayOnTwoPagesOfFive()
        {
            TestHost.Settings();
            // Noon of each day from today on, as epoch seconds of the place (offset 0).
            var noon = (int)(DateTime.Now.Date.AddHours(12) - new DateTime(1970, 1, 1)).TotalSeconds;
            // Twelve days are served while the request asks for days 0 to 9; with maxTemp 70+i,
            // position 9 carries 79.
            var days = string.Concat(Enumerable.Range(0, 12).Select(i =>
                "<forecast><validDate>" + (noon + i * 86400) + "</validDate><maxTemp>" + (70 + i) + "</maxTemp>" +
                "<day><icon>32</icon><phrase>Sunny</phrase></day></forecast>"));
            // The served URL must match the request exactly, day list and locale included.
            TestHost.Serve(TestHost.Ds2 + "df/daily.xml?key=k&day=0,1,2,3,4,5,6,7,8,9&locale=" + TestHost.Locale, "<df>" + days + "</df>");
            TestHost.View(TestHost.Loc("daily"));

            var vm = new DailyViewModel();
            TestHost.OnUi(vm.Load);
            // Loading is asynchronous, so the test waits until the second page holds five items.
            TestHost.Until(() => vm.PageTwoItems.Count == 5);
            TestHost.OnUi(vm.UnLoad);

            // With today's noon as the first validDate, the first item is expected to be titled
            // Today, with Today and Tonight as its day parts.
            Assert.Equal(new[] { "Today", "70°", "Today", "Tonight" },
                         new[] { vm.PageOneItems[0].Title, vm.PageOneItems[0].HighTemp, vm.PageOneItems[0].Day.Title, vm.PageOneItems[0].Night.Title });
            Assert.Equal(5, vm.PageOneItems.Count);
            // Positions run on across pages: page two starts at 5 and ends at 9.
            Assert.Equal(new[] { 5, 9 }, new[] { vm.PageTwoItems[0].Position, vm.PageTwoItems[4].Position });
            Assert.Equal("79°", vm.PageTwoItems[4].HighTemp);
        }

        /// <summary>
        /// Each case checks one UV number against the label the scale gives it.
        /// </summary>
        [Theory]
        [InlineData(0, "0 Low")]
        [InlineData(3, "3 Moderate")]
        [InlineData(7, "7 High")]
        [InlineData(8, "8 Very High")]
        [InlineData(11, "11 Extreme")]
        public void ADayPartLabelsItsUvIndexOnTheUvScale(int uv, string text)
        {
            Assert.Equal(text, new DailyForecast.DayPart { UV = uv }.FormattedUV);
        }
    }
}
