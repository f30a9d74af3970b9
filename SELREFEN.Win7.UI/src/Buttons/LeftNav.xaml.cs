using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for LeftNav.xaml
    /// </summary>
    public partial class LeftNav : Button
    {

        public LeftNav()
        {
            // Loads LeftNav.xaml, which declares a bare Button with no content.
            InitializeComponent();
        }
    }
}
