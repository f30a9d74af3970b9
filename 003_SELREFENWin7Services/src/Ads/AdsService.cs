using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Ads;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.Services.Ads
{
    /// <summary>
    /// Registers for settings messages on Start and unregisters the same handlers on Stop, so the
    /// ad config follows every settings load or change.
    /// </summary>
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

        private async void OnSettingsUpdated(SettingsUpdated msg)
        {
            var download = new AdsProvider();
            // Each settings message downloads a fresh config and replaces Config whole; with
            // ConfigureAwait(false) the assignment runs off the UI thread.
            Config = await download.GetAdConfig().ConfigureAwait(false);
        }

        private async void OnSettingsInit(SettingsInitialized msg)
        {
            var download = new AdsProvider();
            Config = await download.GetAdConfig().ConfigureAwait(false);
        }
    }
}
