/*
 * Local settings are read from and saved to isolated storage, server settings are downloaded as
 * XML and deserialized, and the EULA text is downloaded from the address the loaded server
 * settings give. Any failure while loading is turned into a fallback value rather than an
 * exception.
 */
namespace SELREFEN.Win7.Services.Settings
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    using System.Threading.Tasks;
    using SELREFEN.Win7.Models.Settings;

    public class SettingsProvider : AbstractDataProvider
    {
        private const string ServerSettingsPath =
            "https://config.example/windows-prod/win7desktop/Win7ConfigProdv2.xml";

        private const string TestServerSettingsPath =
           "https://config.example/windows-prod/win7desktop/Win7ConfigTestv2.xml";

        private const string LocalSettingsPath = "LocalSettings.json";

        internal AppSettings GetLocalSettings()
        {
            try
            {
                var settings = IsolatedStorageHelper.GetFromStorage<AppSettings>(LocalSettingsPath);
                if (!settings.IsEULAAccepted)
                {
                    GetEulaString();
                }

                return settings;
            }
            catch
            {
                // Any failure while reading storage yields a new AppSettings with its default
                // values.
                return new AppSettings();
            }
        }

        internal void SaveLocalSettings(AppSettings settings)
        {
            IsolatedStorageHelper.SaveToStorage(LocalSettingsPath, settings);
        }

        internal async Task<ServerSettings> GetServerSettings(bool isProdMode)
        {
            try
            {
                // Appending a fresh GUID as the rdm query value gives every request a distinct
                // URL, so a cache along the way cannot answer with an older copy.
                string userServerSettingsPath = string.Format("{0}?rdm={1}", ServerSettingsPath, Guid.NewGuid());
                string testServerSettingsPath = string.Format("{0}?rdm={1}", TestServerSettingsPath, Guid.NewGuid());
                // isProdMode picks the production or the test address.
                var str = await this.DownloadString(new Uri(isProdMode ? userServerSettingsPath : testServerSettingsPath)).ConfigureAwait(false);

                var xmlSerializer = new XmlSerializer(typeof(ServerSettings));
                using (var sr = new StringReader(str))
                using (var reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return (ServerSettings)xmlSerializer.Deserialize(reader);
                }
            }
            catch
            {
                // A failed download or parse keeps the settings loaded so far (the defaults
                // before the first load) rather than throwing.
                return this.Configuration;
            }
        }

        /// <summary>
        /// Reads EULAConfig from AppServices.Settings, so the server settings must already be
        /// loaded.
        /// </summary>
        public async Task<string> GetEulaString()
        {
            return await this.DownloadString(new Uri(AppServices.Settings.ServerSettings.EULAConfig)).ConfigureAwait(false);
        }
    }
}
