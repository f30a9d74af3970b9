/*
 * Hosts the promo bar and enables or disables the breaking news element and the promo list as
 * NetworkAccessChanged messages arrive, subscribing while loaded and unsubscribing when unloaded.
 * Clicking breaking news opens its link in Internet Explorer, taking the promo from the
 * PromoContainerViewModel in DataContext.
 */
using System;
using System.Diagnostics;
using System.Windows;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.PromoBar
{
    /// <summary>
    /// Interaction logic for PromoContainer.xaml
    /// </summary>
    public partial class PromoContainer : BaseUserControl
    {
        public PromoContainer()
        {
            InitializeComponent();
            this.Loaded +=new RoutedEventHandler(PromoLoaded);
            this.Unloaded += new RoutedEventHandler(PromoUnloaded);
        }

        void PromoUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.UnRegister<NetworkAccessChanged>(this.OnAccessChanged);
        }

        private void OnAccessChanged(NetworkAccessChanged msg)
        {
            this.BrkNews.IsEnabled = msg.IsEnabled;
            this.PromoList.IsEnabled = msg.IsEnabled;
        }

        void PromoLoaded(object sender, RoutedEventArgs e)
        {
            Messenger.Register<NetworkAccessChanged>(this.OnAccessChanged);
        }

        private void BreakingNewsClicked(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PromoContainerViewModel;
            if (vm == null)
                return;
            Uri target;
            // Anything that is not an absolute http or https URL is ignored, so only a web address
            // is passed to the started process.
            if (!Uri.TryCreate(vm.BreakingNews.NavigateToUrl, UriKind.Absolute, out target)
                || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
                return;
            Process.Start("iexplore.exe", target.AbsoluteUri);
        }
    }
}
