namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    /// <summary>
    /// Interaction logic for FrizzAlerts.xaml
    /// </summary>
    public partial class FrizzAlerts : BaseUserControl
    {
        /// <summary>
        /// InitializeComponent builds the tree from FrizzAlerts.xaml, so it must run before
        /// elements are touched.
        /// </summary>
        public FrizzAlerts()
        {
            InitializeComponent();
        }
    }
}
