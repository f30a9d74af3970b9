/*
 * Holds the current season's beauty tips and lets the view page through them one at a time. Load
 * fetches the tips asynchronously, sets TipsMaxCount, moves to the first tip and works out whether
 * the left and right arrows are enabled. The view's command passes "left" or "right", in any case,
 * to Navigate. Navigate steps a 1-based index held within 1 to TipsMaxCount, refreshes both arrow
 * flags and copies the matching tip text into TipInfo. Every property setter raises
 * PropertyChanged, so bound controls follow each change.
 */
namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    using SELREFEN.Win7.Services;
    using SELREFEN.Win7.Services.Weather;

    /// <summary>
    /// Class for beauty tips view model.
    /// </summary>
    public class BeautyTipsViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// A public field, not a property, so replacing it raises no change notification. It starts
        /// as an empty instance and is replaced by the fetched tips in InitialSettings.
        /// </summary>
        public SELREFEN.Win7.Models.Weather.BeautyTips BeautyTips;

        /// <summary>
        /// 1-based: index 1 is the first tip, so Tips[index - 1] is the one shown. It stays 0 until
        /// tips load.
        /// </summary>
        private int tipsCurrentIndex;

        private bool isEnableLeftNav;

        private bool isEnableRightNav;

        private string tipInfo;

        private int tipsMaxCount;

        #endregion Fields

        #region constructor and destructor
        public BeautyTipsViewModel()
        {
            this.BeautyTips = new SELREFEN.Win7.Models.Weather.BeautyTips();
        }
        #endregion  constructor and destructor

        #region properties

        public int TipsMaxCount
        {
            get
            {
                return this.tipsMaxCount;
            }

            set
            {
                this.tipsMaxCount = value;
                this.RaisePropertyChanged("TipsMaxCount");
            }
        }

        public int TipsCurrentIndex
        {
            get
            {
                return this.tipsCurrentIndex;
            }

            set
            {
                this.tipsCurrentIndex = value;
                this.RaisePropertyChanged("TipsCurrentIndex");               
            }
        }

        public bool IsEnableLeftNav
        {
            get
            {
                return this.isEnableLeftNav;
            }

            set
            {
                this.isEnableLeftNav = value;
                this.RaisePropertyChanged("IsEnableLeftNav");
            }
        }

        public bool IsEnableRightNav
        {
            get
            {
                return isEnableRightNav;
            }

            set
            {
                this.isEnableRightNav = value;
                this.RaisePropertyChanged("IsEnableRightNav");
            }
        }

        public string TipInfo
        {
            get
            {
                return this.tipInfo;
            }

            set
            {
                this.tipInfo = value;
                this.RaisePropertyChanged("TipInfo");
            }
        }

        public RelayCommand NavClickedCmd
        {
            get
            {
                // Bind to tag data
                return new RelayCommand(this.ShowNav);
            }
        }
        #endregion

        #region public methods
        public override void Load()
        {
            base.Load();
            this.InitialSettings();
        }
        #endregion

        #region protect methods

        /// <summary>
        /// Left is disabled only at index 1, and right only at TipsMaxCount. For example, with 4
        /// tips, index 1 gives left false and right true, index 4 gives left true and right false,
        /// and with a single tip both are false.
        /// </summary>
        private bool IsEnableNav(int currIndex, bool isLeftNav)
        {
            if (isLeftNav)
            {
                if (currIndex == 1)
                {
                    return false;
                }
            }
            else
            {
                if (currIndex == this.TipsMaxCount)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Being async void, it cannot be awaited by Load. Until the fetch completes, the flags and
        /// TipInfo keep their earlier values.
        /// </summary>
        private async void InitialSettings()
        {
            SeasonalProvider seasonalProvider = new SeasonalProvider();
            
            this.BeautyTips = await seasonalProvider.GetBeautyTips(AppServices.Settings.ServerSettings.CurrentSeason);

            // Example: 3 tips give TipsMaxCount 3, the index goes from 0 to 1, and TipInfo shows
            // Tips[0]. With no tips, nothing else is set and both arrows keep their previous
            // state.
            this.TipsMaxCount = this.BeautyTips.Tips.Count;

            if (this.TipsMaxCount > 0)
            {
                this.TipsCurrentIndex += 1;

                this.TipInfo = this.BeautyTips.Tips[this.TipsCurrentIndex - 1].Text;

                this.IsEnableLeftNav = this.IsEnableNav(this.TipsCurrentIndex, true);
                
                this.IsEnableRightNav = this.IsEnableNav(this.TipsCurrentIndex, false);
            }
        }

        private void ShowNav(object navigation)
        {
            // The command parameter is converted to a string. Navigate decides which values do
            // anything.
            this.Navigate(navigation.ToString());
        }

        private void LeftNavClick()
        {
            // Holds the index at 1, so a left click on the first tip leaves it in place and only
            // recomputes the flags.
            if (this.TipsCurrentIndex != 1)
            {
                // Decrease the value of current index
                this.TipsCurrentIndex -= 1;
            }

            this.IsEnableLeftNav = this.IsEnableNav(this.TipsCurrentIndex, true);
            this.IsEnableRightNav = this.IsEnableNav(this.TipsCurrentIndex, false);
        }

        private void RightNavClick()
        {
            // Holds the index at TipsMaxCount, so a right click on the last tip leaves it in
            // place.
            if (this.TipsCurrentIndex != TipsMaxCount)
            {
                // Increment the value of current index
                this.TipsCurrentIndex += 1;
            }

            this.IsEnableRightNav = this.IsEnableNav(this.TipsCurrentIndex, false);
            this.IsEnableLeftNav = this.IsEnableNav(this.TipsCurrentIndex, true);
        }

        private void Navigate(string click)
        {
            // Matching is case-insensitive through ToUpper, and any other string does nothing.
            // TipInfo is re-read after the step, so a right click on the last tip shows the same
            // text again.
            switch (click.ToUpper())
            {
                case "LEFT":
                    {
                        this.LeftNavClick();
                        this.TipInfo = this.BeautyTips.Tips[this.TipsCurrentIndex - 1].Text;
                        break;
                    }

                case "RIGHT":
                    {
                        this.RightNavClick();
                        this.TipInfo = this.BeautyTips.Tips[this.TipsCurrentIndex - 1].Text;
                        break;
                    }
            }
        }
        #endregion
    }
}
