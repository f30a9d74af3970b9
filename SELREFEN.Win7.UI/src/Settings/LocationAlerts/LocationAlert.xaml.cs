namespace SELREFEN.Win7.UI.Controls.Settings.LocationAlerts
{
    /// <summary>
    /// Interaction logic for LocationAlert.xaml
    /// </summary>
    public partial class LocationAlert : BaseUserControl
    {
        /// <summary>
        /// Carries no logic beyond loading its XAML.
        /// </summary>
        public LocationAlert()
        {
            InitializeComponent();
        }
    }
}
