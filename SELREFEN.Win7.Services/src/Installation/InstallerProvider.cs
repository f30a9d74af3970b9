/*
 * Downloads the upgrade manifest XML and deserializes it into an UpgradeManifest, returning null
 * on any download or parse failure so callers need only a null check.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SELREFEN.Win7.Models.Installation;
using System.Threading.Tasks;

namespace SELREFEN.Win7.Services.Installation
{
    public class InstallerProvider : AbstractDataProvider
    {
        public async Task<UpgradeManifest> GetUpgradeManifest()
        {
            try
            {
                // A new Guid makes each request URL unique, so a cached response keyed by URL is
                // not reused.
                string url = string.Format("{0}?cacheBuster={1}", AppServices.Settings.ServerSettings.UpgradeManifestUrl, Guid.NewGuid());
                var xml = await DownloadString(new Uri(url)).ConfigureAwait(false);
                var serializer = new XmlSerializer(typeof(UpgradeManifest));

                using (var reader = new StringReader(xml))
                using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return (UpgradeManifest)serializer.Deserialize(xmlReader);
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
