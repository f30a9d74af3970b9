/*
 * Carries three optional numeric identifiers, each null until set.
 */
namespace SELREFEN.Win7.Models.Video
{
    public class VideoMezzanine
    {
        public long? SubCatId { get; set; }

        public long? ClipId { get; set; }

        public long? TtId { get; set; }
    }
}
