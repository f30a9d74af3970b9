namespace SELREFEN.Win7.Models.Promos
{
    /// <summary>
    /// A promo that cycles through a set of videos, switching every RotateSeconds seconds.
    /// </summary>
    public class VideoRotatorPromo : AbstractPromo
    {
        /// <summary>
        /// Amount of time in seconds each promo show as the active promo
        /// </summary>
        public int RotateSeconds { get; set; }

        /// <summary>
        /// Amount of promotions in the collection  
        /// </summary>
        public int VideoCount { get; set; }
    }
}
