/*
 * Holds the application's local and server settings. Start loads the local settings, then fetches
 * the server settings in the background; once they arrive, it sends SettingsInitialized and starts
 * a timer. Every thirty minutes, the timer fetches the server settings again and sends
 * SettingsUpdated. Start must run before any refresh, because the refresh code reads
 * LocalSettings.
 */
namespace SELREFEN.Win7.Services.Settings
{
    using System;
    using System.Windows.Threading;

    using SELREFEN.Win7.Models.Messages;
    using SELREFEN.Win7.Models.Settings;
    using SELREFEN.Win7.Services.Messaging;

    public class SettingsService : IAppService
    {
        private readonly DispatcherTimer timer;

        public SettingsService()
        {
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromMinutes(30);
            // Gives ServerSettings a value before the first download finishes. The provider falls
            // back to this value when a download fails.
            this.ServerSettings = new ServerSettings();
        }

        public AppSettings LocalSettings { get; private set; }

        public ServerSettings ServerSettings { get; private set; }


        public void Start()
        {
            var provider = new SettingsProvider();
            this.LocalSettings = provider.GetLocalSettings();
            // The continuation reads x.Result; GetServerSettings catches its own errors, so this
            // sees the settings loaded before (the defaults at first) on failure.
            provider.GetServerSettings(this.LocalSettings.IsProductionMode).ContinueWith(
                x =>
                    {
                        this.ServerSettings = x.Result;
                        Messenger.Send(new SettingsInitialized
                                           {
                                               ServerSettings = this.ServerSettings,
                                               LocalSettings =
                                                   this.LocalSettings
                                           });

                        // The timer starts only after the first load has finished, so the first
                        // refresh comes thirty minutes after that.
                        this.timer.Tick += this.TimerTick;
                        this.timer.Start();
                    });
        }

        public void Stop()
        {
            // Detaches the handler so that a later Start does not add it a second time.
            this.timer.Tick -= this.TimerTick;
            this.timer.Stop();
        }

        private async void TimerTick(object sender, EventArgs e)
        {
            this.RefreshServerSettings(this.LocalSettings.IsProductionMode);
        }

        public async void RefreshServerSettings(bool isProdMode)
        {
            // When the mode changes, it is saved before the download, so the fetch below uses the
            // new mode and the choice persists.
            if (this.LocalSettings.IsProductionMode != isProdMode)
            {
                AppServices.Settings.LocalSettings.IsProductionMode = isProdMode;
                AppServices.Settings.SaveLocalSettings();
            }

            var provider = new SettingsProvider();
            this.ServerSettings = await provider.GetServerSettings(this.LocalSettings.IsProductionMode).ConfigureAwait(false);

            // The message is sent even when the download failed and the previous settings were
            // kept.
            Messenger.Send(new SettingsUpdated());
        }

        public void SaveLocalSettings()
        {
            var provider = new SettingsProvider();
            provider.SaveLocalSettings(this.LocalSettings);
        }
    }
}
