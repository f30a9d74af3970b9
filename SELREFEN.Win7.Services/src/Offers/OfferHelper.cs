/*
 * IsProductInstalled reports false for any product, and EvalOffers returns null for any
 * definition.
 */
using SELREFEN.Win7.Models.Offers;

namespace SELREFEN.Win7.Services.Offers
{
    public class OfferHelper
    {
        public bool IsProductInstalled(Product p)
        {
            return false;
        }

        public ProductCollection EvalOffers(OfferDefinition offers)
        {
            return null;
        }
    }
}
