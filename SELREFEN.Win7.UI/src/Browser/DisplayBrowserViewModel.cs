/*
 * Shows the page and navigates its browser to the address DataParameter's string gives; a null
 * parameter leaves the browser empty.
 */
using System;
using System.Windows;

namespace SELREFEN.Win7.UI.Controls.Browser
{
    public class DisplayBrowserViewModel : BaseBrowserViewModel
    {
        public override void Load()
        {
            IsVisible = Visibility.Visible;
            if (DataParameter != null)
            {
                BrowserContext.Navigate(new Uri(DataParameter.ToString()));
            }
        }
    }
}
