/*
 * Message carrying the companion ad to show after a refresh.
 */
using SELREFEN.Win7.Models.Ads;

namespace SELREFEN.Win7.Models.Messages
{
    public class RefreshCompanionAd : MessageBase
    {
        public CompanionAd Companion { get; set; }
    }
}
