namespace SELREFEN.Win7.Models.Promos
{
    /// <summary>
    /// A promo that plays one video. AutoPlay decides whether playback starts on display or waits
    /// for a click.
    /// </summary>
    public class VideoPromo : AbstractPromo 
    {
        /// <summary>
        /// Title of the video that will display on top of the video
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Promo video URL
        /// </summary>
        public string VideoUrl { get; set; }

        /// <summary>
        /// Larger image of the main video's promo thumbnail  
        /// </summary>
        public string VideoThumbnail { get; set; }

        /// <summary>
        /// Automatically starts the playback. Otherwise, user must click once to start playing video
        /// </summary>
        public bool AutoPlay { get; set; }
    }
}
