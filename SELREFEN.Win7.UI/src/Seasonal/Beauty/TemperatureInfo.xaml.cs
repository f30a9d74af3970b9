/*
 * Code-behind for the temperature info view; it only loads its markup.
 */
namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    public partial class TemperatureInfo : BaseUserControl
    {
        public TemperatureInfo()
        {
            InitializeComponent();
        }
    }
}
