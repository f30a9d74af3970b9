/*
 * Builds the promo bar data from server settings: the breaking news item, visibility flags for it
 * and the promos, and the list of active promos. Load creates the collection, fills it through
 * Init and subscribes to SettingsUpdated so that Init runs again whenever settings change; UnLoad
 * removes that subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Promos;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.PromoBar
{
    public class PromoContainerViewModel : BaseViewModel
    {
        private BreakingNewsPromo breakingNews;
        private Visibility showBreakingNews;
        private Visibility showPromo;

        public BreakingNewsPromo BreakingNews
        {
            get { return breakingNews; }
            set { breakingNews = value; RaisePropertyChanged("BreakingNews"); }
        }

        public Visibility ShowBreakingNews
        {
            get { return showBreakingNews; }
            set { showBreakingNews = value; RaisePropertyChanged("ShowBreakingNews"); }
        }

        public Visibility ShowPromo
        {
            get { return showPromo; }
            set { showPromo = value; RaisePropertyChanged("ShowPromo"); }
        }

        public ObservableCollection<AbstractPromo> ActivePromos { get; set; }

        public override void Load()
        {
            // The collection must exist before Init, which clears and refills it.
            this.ActivePromos = new ObservableCollection<AbstractPromo>();
            this.Init();
            Messenger.Register<SettingsUpdated>(this.OnSettingsUpdated);
            base.Load();
        }

        public override void UnLoad()
        {
            Messenger.UnRegister<SettingsUpdated>(this.OnSettingsUpdated);
            base.UnLoad();
        }

        private void OnSettingsUpdated(SettingsUpdated msg)
        {
            this.Init();
        }

        private void Init()
        {
            this.ShowPromo = (AppServices.Settings.ServerSettings.PromoList.EnablePromos) ? Visibility.Visible : Visibility.Collapsed;

            var promoList = AppServices.Settings.ServerSettings.PromoList;
            BreakingNews = promoList.BreakingNews;
            // A MaxDisplayCount of 0 means the default of three items.
            int maxDisplay = promoList.MaxDisplayCount == 0 ? 3 : promoList.MaxDisplayCount;
            // Unexpired breaking news takes the room of two promos: a count of 5 leaves 3, the
            // default of 3 leaves 1; a negative result makes Take return no promos.
            if (BreakingNews != null && BreakingNews.Expiration > DateTime.Now)
                maxDisplay -= 2;
            ShowBreakingNews = (BreakingNews != null && BreakingNews.Expiration > DateTime.Now) ? Visibility.Visible : Visibility.Collapsed;
            // Expired news is set to null so that nothing stale stays bound.
            if (ShowBreakingNews == Visibility.Collapsed)
                BreakingNews = null;
            // Only dates are compared, so a promo expiring today is excluded; Take keeps the first
            // items in list order.
            var activePromos = promoList.Promos.Where(o => o.Expiration.Date > DateTime.Now.Date).Take(maxDisplay);
            // The same collection instance is cleared and refilled so bindings on it see the
            // change.
            this.ActivePromos.Clear();
            foreach (var o in activePromos)
                this.ActivePromos.Add(o);
        }
    }
}
