namespace SELREFEN.Win7.Models.Promos
{
    /// <summary>
    /// A promo that carries a title and a description on top of the fields shared by all promos.
    /// </summary>
    public class MapPromo : AbstractPromo
    {
        public string Title { get; set; }

        /// <summary>
        /// Description of what's on the promo
        /// </summary>
        public string Description { get; set; }
    }
}
