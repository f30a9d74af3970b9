/*
 * Promo with title, image path, description and the InternalLinks tab to open.
 */
namespace SELREFEN.Win7.Models.Promos
{
    public class InternalLinkPromo : AbstractPromo
    {
        public string Title { get; set; }
        public string ImagePath { get; set; }
        public string Description { get; set; }
        public InternalLinks  TabToOpen { get; set; }
    }
}
