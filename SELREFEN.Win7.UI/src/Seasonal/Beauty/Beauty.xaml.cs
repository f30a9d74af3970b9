/*
 * Code-behind for the beauty view. Its only behavior opens an external beauty forecast page in
 * Internet Explorer for the zip code of the location currently in view.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    using SELREFEN.Win7.Services;

    /// <summary>
    /// Interaction logic for Beauty.xaml
    /// </summary>
    /// 
    public partial class Beauty : BaseUserControl
    {
        #region Constructor and Destructor

        public Beauty()
        {
            this.InitializeComponent();
        }

        #endregion Constructor and Destructor

        #region Private methods

        private void MoreBeautyAdviceClicked(object sender, RoutedEventArgs e)
        {
            // A null zip code becomes an empty string. EscapeDataString percent-encodes characters
            // such as spaces or slashes before the code is appended as the last path segment.
            Process.Start("iexplore.exe", "http://www.beauty-forecast.example/health/beauty/forecast/" + Uri.EscapeDataString(AppServices.Locations.CurrentViewLocation.ZipCode ?? string.Empty));
        }

        #endregion Private methods

    }
}
