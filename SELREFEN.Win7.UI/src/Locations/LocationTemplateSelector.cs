/*
 * Chooses a row template from a Location's Tag: true gives the FavoriteLoc resource and false
 * gives SearchResultLoc. A non-Location item, a Tag that is not a bool, or a container that is not
 * a FrameworkElement falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Location;

namespace SELREFEN.Win7.UI.Controls.Locations
{
    public class LocationTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((container as FrameworkElement)==null || item == null || !(item is Location) || !((item as Location).Tag is bool)) return base.SelectTemplate(item, container);

            return (bool) (item as Location).Tag ? 
                (DataTemplate) Application.Current.Resources["FavoriteLoc"] : 
                (DataTemplate) Application.Current.Resources["SearchResultLoc"];
        }
    }
}
