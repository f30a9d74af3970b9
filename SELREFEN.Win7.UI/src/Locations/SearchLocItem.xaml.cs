/*
 * Code-behind for a search result row that only loads its XAML layout.
 */
namespace SELREFEN.Win7.UI.Controls.Locations
{
    public partial class SearchLocItem
    {
        public SearchLocItem()
        {
            InitializeComponent();
        }
    }
}
