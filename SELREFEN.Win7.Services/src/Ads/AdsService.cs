/*
 * Holds the current ad configuration and turns it into banner page URLs. Start subscribes to the
 * settings-initialized and settings-updated messages, and each of them fetches a fresh config from
 * a new AdsProvider and replaces Config, which GetBannerAdUrl reads. Stop removes both handlers,
 * after which Config keeps its last value.
 */
using System;
using System.Linq;
using SELREFEN.Win7.Models.Ads;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.Services.Ads
{
    public class AdsService : IAppService
    {
        public AdConfig Config { get; set; }

        public void Start()
        {
            Messenger.Register<SettingsInitialized>(OnSettingsInit);
            Messenger.Register<SettingsUpdated>(OnSettingsUpdated);
        }

        public void Stop()
        {
            Messenger.UnRegister<SettingsInitialized>(OnSettingsInit);
            Messenger.UnRegister<SettingsUpdated>(OnSettingsUpdated);
        }

        /// <summary>
        /// The banner page for a slot: the config's ad URL with the ad unit (prefix and the slot's
        /// suffix) and the slot's parameters; null without a config or a slot of that name.
        /// </summary>
        public string GetBannerAdUrl(AdSlotTypes slotType)
        {
            // Reading Config once into a local keeps the slot lookup and the URL build on one
            // config, even if a handler replaces it meanwhile.
            var config = Config;
            // The slot name is matched against the enum member's name ignoring case, and the first
            // match wins. A SlotName of "banner" would match a member named Banner.
            var slot = config == null ? null : config.AdSlots.FirstOrDefault(o => string.Equals(o.SlotName, slotType.ToString(), StringComparison.OrdinalIgnoreCase));
            if (slot == null)
            {
                return null;
            }

            // Example: AdParams "p", prefix "a/", suffix "top" and one parameter pos with a null
            // value give "p?adunit=a%2Ftop&pos=".
            var url = string.Format("{0}?adunit={1}", config.AdParams, Uri.EscapeDataString(config.AdUnitPrefix + slot.AdUnitSuffix));
            foreach (var p in slot.Parameters)
            {
                url += string.Format("&{0}={1}", Uri.EscapeDataString(p.Name), Uri.EscapeDataString(p.Value ?? string.Empty));
            }
            return url;
        }

        private async void OnSettingsUpdated(SettingsUpdated msg)
        {
            var provider = new AdsProvider();
            // Because of ConfigureAwait(false), the assignment may run off the calling thread. The
            // whole config is swapped in a single reference write.
            Config = await provider.GetAdConfig().ConfigureAwait(false);
        }

        private async void OnSettingsInit(SettingsInitialized msg)
        {
            var provider = new AdsProvider();
            Config = await provider.GetAdConfig().ConfigureAwait(false);
        }
    }
}
