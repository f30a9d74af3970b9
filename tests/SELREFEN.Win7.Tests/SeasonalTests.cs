using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Locations;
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
        private const string Ds2 = "http://ds2.test/";

        public SeasonalTests()
        {
            // The first touch of AppServices builds the tray icon, which puts the WinForms context
            // on this thread; xunit hangs unless it gets its own back.
            var context = SynchronizationContext.Current;
            // An empty beacon list: SendBeacon returns without loading a config.
            AppServices.Metrics.Config = new MetricsConfig();
            SynchronizationContext.SetSynchronizationContext(context);
            AppServices.Settings.ServerSettings.DS2ServerAddress = Ds2;
            AppServices.Settings.ServerSettings.DS2ApiKey = "k";
        }

        private static long Epoch(int days)
        {
            return (long)(DateTime.Today.AddDays(days).AddHours(12) - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// Sets the viewing location without the message of its setter: Messenger.Send walks the
        /// handler list on a pool thread, and a view model registering meanwhile breaks that walk.
        /// </summary>
        private static void ViewAt(Location loc)
        {
            typeof(LocationService).GetField("currentViewLocation", BindingFlags.NonPublic | BindingFlags.Instance)
                                   .SetValue(AppServices.Locations, loc);
        }

        private static void Until(Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        private static string Pollen(params int[] values)
        {
            var days = values.Select((v, d) => string.Format(
                "<day><dateTime>{0}</dateTime><description>Level {1}</description><value>{1}</value></day>", Epoch(d), v));
            return "<idx><indexItem><indexItem>" + string.Concat(days) + "</indexItem></indexItem></idx>";
        }

        private static string Flu(params int[] daysAgo)
        {
            var items = daysAgo.Select(d => string.Format(
                "<fluActivity><state>GA</state><dateTime>{0}</dateTime><desc>week {1}</desc></fluActivity>", Epoch(-d), d));
            return "<flu>" + string.Concat(items) + "</flu>";
        }

        [Fact]
        public void PollenShowsTheIndexesOfTheSelectedDayOfThree()
        {
            var loc = new Location { Key = "POLLEN1" };
            TestHost.Serve(Ds2 + "idx/POLLEN1.xml?key=k&indexType=grasspollen", Pollen(1, 2, 3));
            TestHost.Serve(Ds2 + "idx/POLLEN1.xml?key=k&indexType=weedpollen", "<idx/>");
            TestHost.Serve(Ds2 + "idx/POLLEN1.xml?key=k&indexType=treepollen", Pollen(4, 0, 2));
            ViewAt(loc);
            var vm = new PollenViewModel();
            TestHost.OnUi(vm.Load);
            try
            {
                Until(() => vm.GrassPollen != null);
                Assert.Equal(new[] { "Today", "Tomorrow", DateTime.Today.AddDays(2).DayOfWeek.ToString() },
                             new[] { vm.Today, vm.Tomorrow, vm.DayAfterTomorrow });
                Assert.Equal(4, vm.TreePollen.Value);
                Assert.Null(vm.WeedPollen);

                TestHost.OnUi(() => vm.NavClickedCmd.Execute("DAY3"));
                Until(() => vm.IsDayAfterTomorrowSelected && vm.GrassPollen.Value == 3);
                Assert.Equal(2, vm.TreePollen.Value);
                Assert.False(vm.IsTodaySelected);
            }
            finally
            {
                TestHost.OnUi(vm.UnLoad);
            }
        }

        [Fact]
        public void ColdFluPagesTheLastYearsReportsFourAtATime()
        {
            var loc = new Location { Key = "FLU1", State = "GA" };
            TestHost.Serve(Ds2 + "flu/FLU1.xml?key=k", Flu(7, 14, 21, 28, 35, 800));
            ViewAt(loc);
            var vm = new ColdFluViewModel();
            TestHost.OnUi(vm.Load);
            try
            {
                Until(() => vm.FluActivityDisplay != null && vm.FluActivityDisplay.Count == 4);
                Assert.Equal("Flu Report for GA", vm.FluReportText);
                Assert.False(vm.IsEnableUpNav);

                TestHost.OnUi(() => vm.NavClickedCmd.Execute("DOWN"));
                // The report of 800 days ago is past the year: page 2 holds the fifth alone.
                Assert.Equal(new[] { "week 35" }, vm.FluActivityDisplay.Select(f => f.Description));
                Assert.False(vm.IsEnableDownNav);
                Assert.True(vm.IsEnableUpNav);

                TestHost.OnUi(() => vm.NavClickedCmd.Execute("UP"));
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
            var withData = new Location { Key = "FLU2", State = "GA" };
            var without = new Location { Key = "FLU3", State = "TX" };
            TestHost.Serve(Ds2 + "flu/FLU2.xml?key=k", Flu(7, 14));
            TestHost.Serve(Ds2 + "flu/FLU3.xml?key=k", "<flu/>");
            ViewAt(withData);
            var vm = new ColdFluViewModel();
            TestHost.OnUi(vm.Load);
            try
            {
                Until(() => vm.FluActivityDisplay != null && vm.FluActivityDisplay.Count == 2);

                AppServices.Locations.CurrentViewLocation = without;
                Until(() => vm.NoDataText == "No Data Available");
                Assert.Empty(vm.FluActivityDisplay);
                Assert.False(vm.IsDownNavVisible);

                AppServices.Locations.CurrentViewLocation = withData;
                Until(() => vm.FluActivityDisplay.Count == 2);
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
            AppServices.Settings.ServerSettings.BeautyTipConfig = "http://tips.test/beauty.xml";
            AppServices.Settings.ServerSettings.CurrentSeason = Season.Winter;
            TestHost.Serve("http://tips.test/beauty.xml",
                "<tips><season name=\"Summer\"><tip number=\"1\" text=\"S1\" /></season>" +
                "<season name=\"Winter\"><tip number=\"1\" text=\"W1\" /><tip number=\"2\" text=\"W2\" /></season></tips>");
            var vm = new BeautyTipsViewModel();
            TestHost.OnUi(vm.Load);
            Until(() => vm.TipInfo != null);
            Assert.Equal("W1", vm.TipInfo);
            Assert.Equal(2, vm.TipsMaxCount);
            Assert.False(vm.IsEnableLeftNav);

            TestHost.OnUi(() => vm.NavClickedCmd.Execute("RIGHT"));
            TestHost.OnUi(() => vm.NavClickedCmd.Execute("RIGHT"));
            Assert.Equal("W2", vm.TipInfo);
            Assert.False(vm.IsEnableRightNav);
            Assert.True(vm.IsEnableLeftNav);
        }
    }
}
