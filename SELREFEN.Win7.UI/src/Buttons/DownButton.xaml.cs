/*
 * Button control whose appearance comes entirely from its paired XAML markup.
 */
using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls.Buttons
{
    public partial class DownButton : Button
    {
        public DownButton()
        {
            // Loads the markup; without this call the button is blank.
            InitializeComponent();
        }
    }
}
