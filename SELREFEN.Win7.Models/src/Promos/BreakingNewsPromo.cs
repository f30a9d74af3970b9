/*
 * Promo type with image path, title and description fields.
 */
namespace SELREFEN.Win7.Models.Promos
{
    public class BreakingNewsPromo : AbstractPromo 
    {
        public string ImagePath { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
