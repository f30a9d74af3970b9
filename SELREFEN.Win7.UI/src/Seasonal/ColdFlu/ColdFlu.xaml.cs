using System.Windows;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Models.Metrics;

namespace SELREFEN.Win7.UI.Controls.Seasonal.ColdFlu
{
    /// <summary>
    /// Interaction logic for ColdFlu.xaml
    /// </summary>
    public partial class ColdFlu : BaseUserControl
    {
        public ColdFlu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// For opening Prevention and Treatment link in browser page
        /// </summary>
        private void PreventionTreatmentClicked(object sender, RoutedEventArgs e)
        {
            // The beacon goes out before the browser starts, so the click is counted even if
            // Process.Start throws.
            AppServices.Metrics.SendBeacon(BeaconType.FluPreventLink);
            // This always launches Internet Explorer, whatever the default browser is.
            System.Diagnostics.Process.Start("iexplore.exe", "http://www.healthportal.example/activities/health/coldandflu/");
        }
        
    }
}
