using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls.Hourly
{
    /// <summary>
    /// Interaction logic for HourlyItem.xaml
    /// </summary>
    public partial class HourlyItem : UserControl
    {
        /// <summary>
        /// Only loads the XAML; it holds no state or logic.
        /// </summary>
        public HourlyItem()
        {
            InitializeComponent();
        }
    }
}
