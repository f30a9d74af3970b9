using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Header;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class HeaderTests
    {
        private static void ServeConditions(string key, int temp, string text, int icon)
        {
            TestHost.Serve(TestHost.Ds2 + "obs_hirad/" + key + ".xml?key=k&locale=" + TestHost.Locale,
                string.Format("<obs><observation><temp>{0}</temp><text>{1}</text><wxIcon>{2}</wxIcon></observation></obs>", temp, text, icon));
            TestHost.Serve(TestHost.Ds2 + "now_hirad/" + key + ".xml?key=k", "<now />");
        }

        [Fact]
        public void TheHeaderShowsTheViewingPlacesConditionsAndMovesToTheNextPlace()
        {
            TestHost.Settings();
            ServeConditions("h1", 71, "Sunny", 32);
            ServeConditions("h2", 50, "Rain", 12);
            var locations = AppServices.Locations;
            using (TestHost.Run(locations))
            {
                TestHost.OnUi(() => locations.SavedLocations = new LocationCollection { TestHost.Loc("h1", "Athens"), TestHost.Loc("h2", "Boston") });
                TestHost.View(locations.SavedLocations[0]);
                var vm = new HeaderViewModel();
                TestHost.OnUi(vm.Load);
                try
                {
                    TestHost.Until(() => vm.WxPhrase == "71° Sunny");
                    Assert.Equal("Athens, GA", vm.CityName);
                    Assert.Equal("/SELREFEN.Win7.UI;component/Assets/WxIcons/32.png", vm.IconPath);
                    Assert.True(vm.EnableNavigation);

                    Messenger.Send(new NextLocation());
                    TestHost.Until(() => vm.WxPhrase == "50° Rain");
                    Assert.Equal("Boston, GA", vm.CityName);
                }
                finally
                {
                    TestHost.OnUi(vm.UnLoad);
                }
            }
        }
    }
}
