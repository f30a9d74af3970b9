/*
 * Code-behind for the weather alerts page; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
namespace SELREFEN.Win7.UI.Controls.Settings.LocationAlerts
{
    /// <summary>
    /// Interaction logic for LocationAlerts.xaml
    /// </summary>
    public partial class LocationAlerts : BaseUserControl
    {
        #region Constructors (1) 

        public LocationAlerts()
        {
            InitializeComponent();
        }

        #endregion Constructors 
    }
}
