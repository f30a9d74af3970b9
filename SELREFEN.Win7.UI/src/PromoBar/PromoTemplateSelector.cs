namespace SELREFEN.Win7.UI.Controls.PromoBar
{
    using System.Windows;
    using System.Windows.Controls;
    using MapPromo = SELREFEN.Win7.Models.Promos.MapPromo;
    using SELREFEN.Win7.Models.Promos;

    /// <summary>
    /// Used for data binding of promo items.
    /// </summary>
    public class PromoTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Selects the data template for a promo item.
        /// </summary>
        /// <param name="item">View data model type.</param>
        /// <param name="container">Action container</param>
        /// <returns>Returns a data template.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            // A FrameworkElement container and a non-null item are both needed. Anything else
            // falls through to the base selector.
            if (element != null && item != null)
            {
                // Each model type maps to the application resource with the same key. The checks
                // run in order, so a type deriving from an earlier one gets that earlier template.
                if (item is MapPromo)
                {
                    return (DataTemplate)Application.Current.Resources["MapPromo"];
                }

                if (item is VideoPromo)
                {
                    return (DataTemplate)Application.Current.Resources["VideoPromo"];
                }

                if (item is ExternalLinkPromo)
                {
                    return (DataTemplate)Application.Current.Resources["ExternalLinkPromo"];
                }

                // Resolves to the Models.Promos model, not the control of the same name.
                if (item is VideoRotatorPromo)
                {
                    return (DataTemplate)Application.Current.Resources["VideoRotatorPromo"];
                }

                if (item is InternalLinkPromo)
                {
                    return (DataTemplate)Application.Current.Resources["InternalLinkPromo"];
                }
            }

            // return base template
            return base.SelectTemplate(item, container);
        }
    }
}
