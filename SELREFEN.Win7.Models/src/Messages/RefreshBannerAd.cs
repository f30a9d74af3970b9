/*
 * Data-free message asking for the banner ad to refresh.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class RefreshBannerAd : MessageBase
    {
    }
}
