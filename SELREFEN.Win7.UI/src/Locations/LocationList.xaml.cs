/*
 * Code-behind that only loads the list's XAML layout and adds no behavior.
 */
namespace SELREFEN.Win7.UI.Controls.Locations
{
    public partial class LocationList
    {
        public LocationList()
        {
            InitializeComponent();
            
        }
    }
}
