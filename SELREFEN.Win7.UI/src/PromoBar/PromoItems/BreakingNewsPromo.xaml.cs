/*
 * Code-behind for the breaking news item view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace SELREFEN.Win7.UI.Controls.PromoBar.PromoItems
{
    public partial class BreakingNewsPromo : UserControl
    {
        public BreakingNewsPromo()
        {
            InitializeComponent();
        }
    }
}
