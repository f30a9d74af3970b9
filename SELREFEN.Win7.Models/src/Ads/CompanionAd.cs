/*
 * Link and content fields for a companion ad, and for a static image ad with click-through, metric
 * and impression URLs.
 */
namespace SELREFEN.Win7.Models.Ads
{
    public class CompanionAd
    {
        public string ClickThruUrl { get; set; }
        public string AdUrl { get; set; }
        public string AdScript { get; set; }
    }

    public class StaticAd
    {
        public string ImageUrl { get; set; }
        public string ClickThruUrl { get; set; }
        public string MetricUrl { get; set; }
        public bool IsActive { get; set; }
        public string ImpressionUrl { get; set; }
    }
}
