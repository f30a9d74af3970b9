/*
 * Opens an external link promo in Internet Explorer when it is clicked, reading the promo model
 * from DataContext and doing nothing if no such model is bound.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls.PromoBar.PromoItems
{
    /// <summary>
    /// Interaction logic for ExternalLinkPromo.xaml
    /// </summary>
    public partial class ExternalLinkPromo : UserControl
    {
        public ExternalLinkPromo()
        {
            InitializeComponent();
        }

        private void PromoClicked(object sender, RoutedEventArgs e)
        {
            var promo = this.DataContext as SELREFEN.Win7.Models.Promos.ExternalLinkPromo;
            if (promo == null)
                return;
            Uri target;
            // Only absolute http or https URLs are opened; any other value makes the click do
            // nothing.
            if (!Uri.TryCreate(promo.NavigateToUrl, UriKind.Absolute, out target)
                || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
                return;
            Process.Start("iexplore.exe", target.AbsoluteUri);
        }
    }
}
