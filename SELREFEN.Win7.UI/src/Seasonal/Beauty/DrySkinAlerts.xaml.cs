/*
 * Code-behind for the dry skin alerts view; it only loads its markup.
 */
namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    public partial class DrySkinAlerts : BaseUserControl
    {
        public DrySkinAlerts()
        {
            InitializeComponent();
        }
    }
}
