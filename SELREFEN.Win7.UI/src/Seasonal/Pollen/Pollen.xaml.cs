using System.Windows;

namespace SELREFEN.Win7.UI.Controls.Seasonal.Pollen
{
    /// <summary>
    /// Interaction logic for Pollen.xaml
    /// </summary>
    public partial class Pollen : BaseUserControl
    {
        public Pollen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This routed event handler function is for opening Dealing With Allergies link in browser page
        /// </summary>
        private void DealingWithAllergiesClicked(object sender, RoutedEventArgs e)
        {
            // This opens Internet Explorer directly. Unlike the cold and flu link, it sends no
            // metrics beacon.
            System.Diagnostics.Process.Start("iexplore.exe", "http://www.healthportal.example/health/allergy/main");
        }
    }
}
