/*
 * A Button whose look comes from its XAML, loaded by InitializeComponent.
 */
using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls.Buttons
{
    public partial class SilverButton : Button
    {
        public SilverButton()
        {
            InitializeComponent();
        }
    }
}
