/*
 * Promo type with title, image path and description fields.
 */
namespace SELREFEN.Win7.Models.Promos
{
    public class ExternalLinkPromo : AbstractPromo
    {
        public string Title { get; set; }
        public string ImagePath { get; set; }
        public string Description { get; set; }
    }
}
