/*
 * Code-behind for the RightNav control; it only loads the content defined in its markup.
 */
namespace SELREFEN.Win7.UI.Controls.Buttons
{
    public partial class RightNav
    {
        public RightNav()
        {
            InitializeComponent();
        }
    }
}
