/*
 * Fetches advertising data through the inherited download helpers. GetAdConfig turns the
 * configuration JSON into an AdConfig of slots, region and ad URL templates. GetVideoAd builds a
 * clip's request from the video-ad template in AppServices.Advertisements.Config and hands the
 * reply to VastParser, so it needs a config stored there first. Both methods turn any exception
 * into null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Ads;
using SELREFEN.Win7.Models.Video;
using SELREFEN.Win7.Services.Ads.JsonHelpers;
using SELREFEN.Win7.Services.Ads.VastHelpers;

namespace SELREFEN.Win7.Services.Ads
{
    /// <summary>
    /// Downloads the ad configuration JSON and video ads; a failed download or parse gives null.
    /// </summary>
    public class AdsProvider : AbstractDataProvider
    {
        public async Task<AdConfig> GetAdConfig()
        {
            try
            {
                var json = await DownloadString(new Uri(Configuration.AdvertisingConfig)).ConfigureAwait(false);
                var jsonConfig = ParseJson<JsonAdConfig>(json);

                var config = new AdConfig();
                // A missing slot or parameter array counts as empty instead of throwing, so a
                // config without slots still comes back.
                foreach (var slot in jsonConfig.adSlots ?? new Adslot[0])
                {
                    var adSlot = new AdSlot { SlotName = slot.slotName, AdUnitSuffix = slot.adUnitSuffix, RequiresRefresh = slot.requiresAdRefresh };
                    foreach (var p in slot.parameters ?? new Parameter[0])
                    {
                        adSlot.Parameters.Add(new SlotParameter { Name = p.name, Value = p.value });
                    }
                    config.AdSlots.Add(adSlot);
                }

                // Only the first prefix entry is read. With none, Region, Language and
                // AdUnitPrefix keep whatever AdConfig starts with.
                var prefix = (jsonConfig.adUnitPrefixes ?? new Adunitprefix[0]).FirstOrDefault();
                if (prefix != null)
                {
                    config.Region = prefix.region;
                    config.Language = prefix.language;
                    config.AdUnitPrefix = prefix.adUnitPrefix;
                }

                // The three URL templates are copied only when the gpt_url object exists.
                if (jsonConfig.gpt_url != null)
                {
                    config.AdParams = jsonConfig.gpt_url.adurl;
                    config.VideoAdParams = jsonConfig.gpt_url.videoadurl;
                    config.UnicornParams = jsonConfig.gpt_url.umuri;
                }
                return config;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests the pre-roll ad for a clip from the config's video-ad URL and parses the VAST answer.
        /// </summary>
        public async Task<VastInfo> GetVideoAd(long? clipId)
        {
            try
            {
                // The config is read at call time; if none is stored yet, the exception is caught
                // and null is returned.
                var config = AppServices.Advertisements.Config;
                var url = config.VideoAdParams;
                // The clip id joins any existing query with "&". For example, "v?sz=1" with id 42
                // gives "v?sz=1&clipid=42", and "v" gives "v?clipid=42". A null id formats as
                // empty, giving "clipid=".
                url = string.Format("{0}{1}clipid={2}", url, url.Contains("?") ? "&" : "?", clipId);
                var response = await DownloadString(new Uri(url)).ConfigureAwait(false);
                return await new VastParser().ParseVastResponse(response).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }
    }
}
