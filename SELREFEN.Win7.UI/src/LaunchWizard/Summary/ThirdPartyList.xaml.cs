/*
 * Code-behind for the ThirdPartyList control; it only loads its XAML.
 */
namespace SELREFEN.Win7.UI.Controls.LaunchWizard.Summary
{
    public partial class ThirdPartyList : BaseUserControl
    {
        public ThirdPartyList()
        {
            InitializeComponent();
        }
    }
}
