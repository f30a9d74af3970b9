using System;
using System.Windows;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Browser
{
    /// <summary>
    /// Loads the banner for the page on view, the companion ad of a video, and hides the browser
    /// while an overlay is shown.
    /// </summary>
    public class AdBrowserViewModel : BaseBrowserViewModel
    {
        public override void Load()
        {
            IsVisible = Visibility.Visible;
            Messenger.Register<RefreshBannerAd>(OnRefreshBannerAd);
            Messenger.Register<RefreshCompanionAd>(OnRefreshCompanionAd);
            Messenger.Register<BrowserDisplay>(OnBrowserDisplay);
            OnRefreshBannerAd(null);
        }

        public override void UnLoad()
        {
            Messenger.UnRegister<RefreshBannerAd>(OnRefreshBannerAd);
            Messenger.UnRegister<RefreshCompanionAd>(OnRefreshCompanionAd);
            Messenger.UnRegister<BrowserDisplay>(OnBrowserDisplay);
        }

        private void OnRefreshBannerAd(RefreshBannerAd msg)
        {
            var url = AppServices.Advertisements.GetBannerAdUrl(GetCurrentSlotType());
            if (url != null)
            {
                BrowserContext.Navigate(new Uri(url));
            }
        }

        /// <summary>
        /// An HTML companion is shown as it is; otherwise its image address is opened.
        /// </summary>
        private void OnRefreshCompanionAd(RefreshCompanionAd msg)
        {
            if (!string.IsNullOrEmpty(msg.Companion.AdScript))
            {
                BrowserContext.NavigateToString(msg.Companion.AdScript);
            }
            else if (!string.IsNullOrEmpty(msg.Companion.AdUrl))
            {
                BrowserContext.Navigate(new Uri(msg.Companion.AdUrl));
            }
        }

        private void OnBrowserDisplay(BrowserDisplay msg)
        {
            IsVisible = msg.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
