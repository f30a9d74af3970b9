/*
 * Tracks which seasonal tab (beauty, cold and flu, or pollen) is chosen and asks the host to show
 * the matching page. Load starts from the server setting CurrentAllergy, and ShowSeasonCmd passes
 * a tab name into the same ShowSeason path. That path sets the tab flags, asks for a banner ad
 * refresh and sends a SeasonalPage message naming the page control.
 */
using System;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Seasonal
{
    public class SeasonalViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so every instance and any other class read the same last chosen tab.
        /// </summary>
        public static SeasonalAllergy CurrentTab;
        private bool isBeauty;
        private bool isColdFlu;
        private bool isPollen;
        private bool isShowPollenTab;

        public SeasonalViewModel()
        {
            this.GrassPollenCollection = new WxIndexCollection();
            this.WeedPollenCollection = new WxIndexCollection();
            this.TreePollenCollection = new WxIndexCollection();
        }

        public bool IsBeauty
        {
            get { return this.isBeauty; }
            set
            {
                this.isBeauty = value;
                RaisePropertyChanged("IsBeauty");
            }
        }

        public bool IsColdFlu
        {
            get { return this.isColdFlu; }
            set
            {
                this.isColdFlu = value;
                RaisePropertyChanged("IsColdFlu");
            }
        }

        public bool IsPollen
        {
            get { return this.isPollen; }
            set
            {
                this.isPollen = value;
                RaisePropertyChanged("IsPollen");
            }
        }

        public WxIndexCollection GrassPollenCollection { get; set; }

        public WxIndexCollection WeedPollenCollection { get; set; }

        public WxIndexCollection TreePollenCollection { get; set; }

        public bool IsShowPollenTab
        {
            get { return this.isShowPollenTab; }
            set
            {
                this.isShowPollenTab = value;
                RaisePropertyChanged("IsShowPollenTab");
            }
        }

        public RelayCommand ShowSeasonCmd
        {
            get { return new RelayCommand(this.ShowSeason); }
        }

        public override void Load()
        {
            this.ShowSeason(AppServices.Settings.ServerSettings.CurrentAllergy);
            base.Load();
        }

        private void ShowSeason (object season)
        {
            // Accepts an enum value or its name, such as "ColdFlu"; a name outside SeasonalAllergy
            // makes Enum.Parse throw, and a null season throws on ToString.
            SeasonalAllergy allergy = (SeasonalAllergy) Enum.Parse(typeof (SeasonalAllergy), season.ToString());
            this.IsBeauty = allergy == SeasonalAllergy.Beauty;
            this.IsColdFlu = allergy == SeasonalAllergy.ColdFlu;
            this.IsPollen = allergy == SeasonalAllergy.Pollen;
            // The ad refresh is sent on every tab choice, including a repeat of the current tab.
            Messenger.Send(new RefreshBannerAd());
            this.SetSeasonalPage(allergy);
        }

        private void SetSeasonalPage(SeasonalAllergy seasonalAllergy)
        {
            // Only ColdFlu is stored as ColdFlu; both Beauty and Pollen store Pollen.
            CurrentTab = (this.IsColdFlu == true)? SeasonalAllergy.ColdFlu : SeasonalAllergy.Pollen;

            // Beauty has no case here, so choosing it sends no SeasonalPage message and the host
            // keeps whatever page it shows.
            switch (seasonalAllergy)
            {
                case SeasonalAllergy.ColdFlu:
                    Messenger.Send(new SeasonalPage { ControlType = typeof(ColdFlu.ColdFlu) });
                    break;

                case SeasonalAllergy.Pollen:
                    Messenger.Send(new SeasonalPage { ControlType = typeof(Pollen.Pollen) });
                    break;
            }
        }
    }
}
