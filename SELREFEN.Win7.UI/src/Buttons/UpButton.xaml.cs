/*
 * Code-behind for the UpButton control; it only loads the content defined in its markup.
 */
namespace SELREFEN.Win7.UI.Controls.Buttons
{
    public partial class UpButton
    {
        public UpButton()
        {
            InitializeComponent();
        }
    }
}
