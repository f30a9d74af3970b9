using System;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Metrics;

namespace SELREFEN.Win7.Services.Metrics
{
    /// <summary>
    /// This provider talks to the JSON triggers endpoint
    /// </summary>
    public class WxFxProvider : AbstractDataProvider
    {
        public WxFxProvider()
        {
            // A two-hour cache window, presumably enforced by AbstractDataProvider through
            // Expiration.
            Expiration = TimeSpan.FromHours(2);
        }
        
        const string LIVE_URL = "http://triggers.forecast.example/json/?resp_type=json";
        
        /// <remarks>
        /// ASYNC
        /// </remarks>
        public async Task<WxFxModel> GetWxFxValues()
        {
            try
            {
                var json = await DownloadString(new Uri(LIVE_URL)).ConfigureAwait(false);
                return ParseJson<WxFxModel>(json);
            }
            catch
            {
                // remove the key from cache, so we can try again later
                CacheUtil.RemoveKey(LIVE_URL);

                // On failure this returns an empty model rather than null, unlike MetricsProvider,
                // so callers can read it without a null check.
                return new WxFxModel(); // Empty model
            }
        }
    }
}
