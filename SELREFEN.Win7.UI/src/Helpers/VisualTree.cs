using System.Windows;
using System.Windows.Media;

namespace SELREFEN.Win7.UI.Helpers
{
    public static class VisualTree
    {
        /// <summary>
        /// The first descendant of type T, depth first, or null when there is none.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? GetVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
