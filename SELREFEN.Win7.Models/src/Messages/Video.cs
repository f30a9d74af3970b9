/*
 * Video messages: one carries the video to play, while complete, pause and resume carry no data.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class VideoPlay : MessageBase
    {
        public Video.Video VideoToPlay { get; set; }
    }

    public class VideoComplete : MessageBase
    {
    }

    public class VideoPause : MessageBase
    {
    }

    public class VideoResume : MessageBase
    {
    }
}
