using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Ads;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.UI.Controls.Daily;
using SELREFEN.Win7.UI.Controls.Hourly;
using SELREFEN.Win7.UI.Controls.Maps;
using SELREFEN.Win7.UI.Controls.Now;
using SELREFEN.Win7.UI.Controls.Seasonal;
using SELREFEN.Win7.UI.Controls.Video;
using SELREFEN.Win7.UI.Windows.Main;

namespace SELREFEN.Win7.UI.Controls.Browser
{
    /// <summary>
    /// All browser viewmodels derive from this class for controlling the visibility of bkgfill and bkgimager.
    /// </summary>
    public class BaseBrowserViewModel : BaseViewModel
    {
        /// <summary>
        /// Hidden until a derived view model sets it. The setter raises a notification even when
        /// the value is unchanged.
        /// </summary>
        private Visibility isVisible = Visibility.Collapsed;

        public Visibility IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public WebBrowser BrowserContext { get; set; }

        protected AdSlotTypes GetCurrentSlotType()
        {
            // Maps the page shown in MainWindow to an ad slot. The Now and video pages share
            // TodayDT300. The seasonal page follows its tab: ColdandFlu, Allergy or Beauty.
            var currPage = MainWindow.GetCurrentPageType();

            //Now
            if (currPage == typeof(NowCtrl))
                return AdSlotTypes.TodayDT300;

            //VideoHome
            if (currPage == typeof(VideoMain))
                return AdSlotTypes.TodayDT300;

            //Maps
            if (currPage == typeof(MapsMain))
                return AdSlotTypes.Maps;

            //Hourly
            if (currPage == typeof(HourlyMain))
                return AdSlotTypes.Hourly;

            //Seasonal
            if (currPage == typeof(SeasonalMain))
                return SeasonalViewModel.CurrentTab == SeasonalAllergy.ColdFlu ? AdSlotTypes.ColdandFlu :
                    SeasonalViewModel.CurrentTab == SeasonalAllergy.Pollen ? AdSlotTypes.Allergy : AdSlotTypes.Beauty;

            //Daily
            if (currPage == typeof(DailyMain))
                return AdSlotTypes.FiveDay;

            // Any page not listed above falls back to the Now slot.
            return AdSlotTypes.TodayDT300;
        }
    }
}
