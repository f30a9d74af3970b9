/*
 * Two messages: download progress for a request named by a GUID string, with completed and total
 * counts, a status text and a failure flag; and a notice carrying a new background image.
 */
using SELREFEN.Win7.Models.Backgrounds;

namespace SELREFEN.Win7.Models.Messages
{
    public class BackgrndDownloadStatus : MessageBase
    {
        /// <summary>
        /// The identifier is required at construction; the other fields stay zero, null or false
        /// until set.
        /// </summary>
        public BackgrndDownloadStatus(string guid)
        {
            Guid = guid;
        }
        public string Guid
        {
            get;
            set;
        }
        public string StatusMessage
        {
            get;
            set;
        }
        public int DownloadRequestsCompleted
        {
            get;
            set;
        }
        public int TotalDownloadRequests
        {
            get;
            set;
        }
        public bool DownloadFailed
        {
            get;
            set;
        }
    }

    public class BackgroundImageUpdated : MessageBase
    {
        public BkgImage NewImage { get; set; }
    }
}
