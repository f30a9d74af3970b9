/*
 * Loads the pollen, cold-and-flu, beauty-tip and beauty view models on the UI thread with data
 * served into the cache, then drives their navigation commands and reads their display properties.
 * Epoch turns a day offset into noon of that day in Unix seconds, and Pollen and Flu build feeds
 * from day offsets, so every date stays relative to today. Most view models are unloaded in
 * finally so their handlers do not outlive the test.
 */
using System;
using System.Linq;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.UI.Controls.Seasonal.Beauty;
using SELREFEN.Win7.UI.Controls.Seasonal.ColdFlu;
using SELREFEN.Win7.UI.Controls.Seasonal.Pollen;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// The seasonal pages' view models, fed through the cache under the URLs SeasonalProvider builds.
    /// </summary>
    public class SeasonalTests
    {
        /// <summary>
        /// Noon keeps the time well inside the intended day; for example days = 1 gives tomorrow at
        /// 12:00, in seconds since the Unix epoch, measured from the local Today.
        /// </summary>
        private static long Epoch(int days)
        {
            return (long)(DateTime.Today.AddDays(days).AddHours(12) - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// The value at index d becomes day d from today, with value and description "Level v"; for
        /// example Pollen(1, 2, 3) gives today 1, tomorrow 2 and the day after 3.
        /// </summary>
        private static string Pollen(params int[] values)
        {
            var days = values.Select((v, d) => string.Format(
                "<day><dateTime>{0}</dateTime><description>Level {1}</description><value>{1}</value></day>", Epoch(d), v));
            return "<idx><indexItem><indexItem>" + string.Concat(days) + "</indexItem></indexItem></idx>";
        }

        /// <summary>
        /// Each argument is how many days ago a report is dated, and its description is "week" with
        /// that number, so asserts can tell reports apart.
        /// </summary>
        private static string Flu(params int[] daysAgo)
        {
            var items = daysAgo.Select(d => string.Format(
                "<fluActivity><state>GA</state><dateTime>{0}</dateTime><desc>week {1}</desc></fluActivity>", Epoch(-d), d));
            return "<flu>" + string.Concat(items) + "</flu>";
        }

        [Fact]
        public void PollenShowsTheIndexesOfTheSelectedDayOfThree()
        {
            TestHost.Settings();
            var loc = new Location { Key = "POLLEN1" };
            TestHost.Serve(TestHost.Ds2 + "idx/POLLEN1.xml?key=k&indexType=grasspollen", Pollen(1, 2, 3));
            // An empty weed feed, for which WeedPollen is expected to stay null.
            TestHost.Serve(TestHost.Ds2 + "idx/POLLEN1.xml?key=k&indexType=weedpollen", "<idx/>");
            TestHost.Serve(TestHost.Ds2 + "idx/POLLEN1.xml?key=k&indexType=treepollen", Pollen(4, 0, 2));
            TestHost.View(loc);
            var vm = new PollenViewModel();
            // Load only starts the fetch; the asserts poll because the values arrive later.
            TestHost.OnUi(vm.Load);
            try
            {
                TestHost.Until(() => vm.GrassPollen != null);
                Assert.Equal(new[] { "Today", "Tomorrow", DateTime.Today.AddDays(2).DayOfWeek.ToString() },
                             new[] { vm.Today, vm.Tomorrow, vm.DayAfterTomorrow });
                // Today is selected at first, so the tree value is today's 4.
                Assert.Equal(4, vm.TreePollen.Value);
                Assert.Null(vm.WeedPollen);

                // DAY3 selects the day after tomorrow, where grass is 3 and tree is 2.
                TestHost.OnUi(() => vm.NavClickedCmd.Execute("DAY3"));
                TestHost.Until(() => vm.IsDayAfterTomorrowSelected && vm.GrassPollen.Value == 3);
                Assert.Equal(2, vm.TreePollen.Value);
                Assert.False(vm.IsTodaySelected);
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public void PollenCallsATonightIndexTonight()
        {
            TestHost.Settings();
            var loc = new Location { Key = "POLLEN2" };
            // Only a night entry for today, which should relabel the first tab as Tonight.
            TestHost.Serve(TestHost.Ds2 + "idx/POLLEN2.xml?key=k&indexType=grasspollen", string.Format(
                "<idx><indexItem><indexItem><night><dateTime>{0}</dateTime><value>2</value></night></indexItem></indexItem></idx>", Epoch(0)));
            TestHost.Serve(TestHost.Ds2 + "idx/POLLEN2.xml?key=k&indexType=weedpollen", "<idx/>");
            TestHost.Serve(TestHost.Ds2 + "idx/POLLEN2.xml?key=k&indexType=treepollen", "<idx/>");
            TestHost.View(loc);
            var vm = new PollenViewModel();
            TestHost.OnUi(vm.Load);
            try
            {
                TestHost.Until(() => vm.GrassPollen != null);
                Assert.Equal("Tonight", vm.Today);
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public void ColdFluPagesTheLastYearsReportsFourAtATime()
        {
            TestHost.Settings();
            var loc = new Location { Key = "FLU1", State = "GA" };
            // Six reports; the one 800 days old falls outside the year and is dropped, leaving
            // five, four of them on page one.
            TestHost.Serve(TestHost.Ds2 + "flu/FLU1.xml?key=k", Flu(7, 14, 21, 28, 35, 800));
            TestHost.View(loc);
            var vm = new ColdFluViewModel();
            TestHost.OnUi(vm.Load);
            try
            {
                TestHost.Until(() => vm.FluActivityDisplay != null && vm.FluActivityDisplay.Count == 4);
                Assert.Equal("Flu Report for GA", vm.FluReportText);
                // The first page has nothing above it.
                Assert.False(vm.IsEnableUpNav);

                // The page is read right after, relying on the command updating it on the UI
                // thread before OnUi returns.
                TestHost.OnUi(() => vm.NavClickedCmd.Execute("DOWN"));
                // The report of 800 days ago is past the year: page 2 holds the fifth alone.
                Assert.Equal(new[] { "week 35" }, vm.FluActivityDisplay.Select(f => f.Description));
                Assert.False(vm.IsEnableDownNav);
                Assert.True(vm.IsEnableUpNav);

                TestHost.OnUi(() => vm.NavClickedCmd.Execute("UP"));
                // Back on page one, which starts again with the week 7 report.
                Assert.Equal("week 7", vm.FluActivityDisplay.First().Description);
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public void ColdFluDropsThePreviousLocationsReportsOnALocationChange()
        {
            TestHost.Settings();
            var withData = new Location { Key = "FLU2", State = "GA" };
            var without = new Location { Key = "FLU3", State = "TX" };
            TestHost.Serve(TestHost.Ds2 + "flu/FLU2.xml?key=k", Flu(7, 14));
            TestHost.Serve(TestHost.Ds2 + "flu/FLU3.xml?key=k", "<flu/>");
            TestHost.View(withData);
            var vm = new ColdFluViewModel();
            TestHost.OnUi(vm.Load);
            try
            {
                TestHost.Until(() => vm.FluActivityDisplay != null && vm.FluActivityDisplay.Count == 2);

                // FLU3's empty feed should clear the list rather than keep FLU2's reports.
                AppServices.Locations.CurrentViewLocation = without;
                TestHost.Until(() => vm.NoDataText == "No Data Available");
                Assert.Empty(vm.FluActivityDisplay);
                Assert.False(vm.IsDownNavVisible);
                Assert.False(vm.IsUpNavVisible);

                // Switching back loads FLU2's two reports again and clears the no-data text.
                AppServices.Locations.CurrentViewLocation = withData;
                TestHost.Until(() => vm.FluActivityDisplay.Count == 2);
                Assert.Equal(string.Empty, vm.NoDataText);
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public void BeautyTipsShowTheCurrentSeasonsTipsOneAtATime()
        {
            // Tips come from a config URL in the server settings rather than from the data server.
            TestHost.Settings().BeautyTipConfig = "http://tips.test/beauty.xml";
            // Winter selects the two winter tips and leaves out the summer one.
            AppServices.Settings.ServerSettings.CurrentSeason = Season.Winter;
            TestHost.Serve("http://tips.test/beauty.xml",
                "<tips><season name=\"Summer\"><tip number=\"1\" text=\"S1\" /></season>" +
                "<season name=\"Winter\"><tip number=\"1\" text=\"W1\" /><tip number=\"2\" text=\"W2\" /></season></tips>");
            var vm = new BeautyTipsViewModel();
            TestHost.OnUi(vm.Load);
            TestHost.Until(() => vm.TipInfo != null);
            Assert.Equal("W1", vm.TipInfo);
            Assert.Equal(2, vm.TipsMaxCount);
            // On the first tip there is nothing to the left.
            Assert.False(vm.IsEnableLeftNav);

            TestHost.OnUi(() => vm.NavClickedCmd.Execute("RIGHT"));
            // Two RIGHT presses still end on W2, the last of the two tips.
            TestHost.OnUi(() => vm.NavClickedCmd.Execute("RIGHT"));
            Assert.Equal("W2", vm.TipInfo);
            Assert.False(vm.IsEnableRightNav);
            Assert.True(vm.IsEnableLeftNav);
        }

        [Fact]
        public void BeautyShowsTodaysForecastAndNoneWhenTheForecastStartsTomorrow()
        {
            TestHost.Settings();
            // Start 0 serves today and tomorrow; start 1 serves tomorrow and the day after, so
            // there is no forecast for today.
            foreach (var start in new[] { 0, 1 })
            {
                var days = string.Concat(new[] { start, start + 1 }.Select(d => string.Format(
                    "<forecast><validDate>{0}</validDate><day><phrase>Day {1}</phrase></day></forecast>", Epoch(d), d)));
                TestHost.Serve(TestHost.Ds2 + "df/BEAUTY" + start + ".xml?key=k&day=0,1&locale=" + TestHost.Locale, "<df>" + days + "</df>");
                TestHost.View(new Location { Key = "BEAUTY" + start });
                var vm = new BeautyViewModel();
                TestHost.OnUi(vm.Load);
                TestHost.Until(() => vm.IsTodaySelected);
                // The rest of the load, and what it throws, runs on the UI thread before the second.
                TestHost.OnUi(() => { });
                TestHost.OnUi(() => { });
                // Today's phrase when the feed starts today, otherwise no current forecast.
                Assert.Equal(start == 0 ? "Day 0" : null, vm.CurrentForecast == null ? null : vm.CurrentForecast.Phrase);
            }
        }
    }
}
