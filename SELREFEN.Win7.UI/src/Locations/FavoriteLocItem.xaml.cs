/*
 * A row for a saved location whose delete button asks the app-wide location service to remove the
 * Location bound to the row.
 */
using System.Windows;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Models.Location;

namespace SELREFEN.Win7.UI.Controls.Locations
{
    public partial class FavoriteLocItem
    {
        public FavoriteLocItem()
        {
            InitializeComponent();

            //Disable Delete button for single location
            DelBtn.Visibility = AppServices.Locations.SavedLocations.Count == 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void DeleteClicked(object sender, RoutedEventArgs e)
        {
            var loc = DataContext as Location;
            if (loc == null) return;
            AppServices.Locations.RemoveLocation(loc);
        }
    }
}
