/*
 * Downloads an XML offer definition from the URL in the server settings, keeps the offers listed
 * for one cobrand, and drops their products that the registry shows as already installed.
 * DownloadEvaluatedCobrandOffers saves that reduced definition to disk storage and then downloads
 * each remaining product's first-install file, one after another. GetProductCollectionFromStorage
 * later reads the saved definition back, so it depends on an earlier save.
 */
using System;
using System.Linq;
using SELREFEN.Win7.Models.Offers;
using System.IO;
using System.Xml.Serialization;
using System.Threading.Tasks;

namespace SELREFEN.Win7.Services.Offers
{
    public class OfferProvider : AbstractDataProvider
    {
        private const string offerDefFileName = "OfferDefinition.xml";

        private async Task<OfferDefinition> GetOfferDefinition()
        {
            try
            {
                string offerDef = AppServices.Settings.ServerSettings.OfferConfig;
                string valueString = await DownloadString(new Uri(offerDef)).ConfigureAwait(false); 
                // Everything before the first exact "<OfferDefinition>" tag, such as an XML
                // declaration, is cut off; if the tag is absent, IndexOf gives -1 and Substring
                // throws.
                string offerDefinitionString = valueString.Substring(valueString.IndexOf("<OfferDefinition>"));
                var offerDefSerializer = new XmlSerializer(typeof(OfferDefinition));
                using (var offerStream = new StringReader(offerDefinitionString))
                {
                    return (OfferDefinition)offerDefSerializer.Deserialize(offerStream);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        private async Task<OfferDefinition> EvaluateCobrandOffers(string cobrand)
        {
            var offerDefinition = await GetOfferDefinition().ConfigureAwait(false);

            // Cobrands match case-insensitively, and Take caps the offer count before any product
            // filtering: with five matching offers and MaxofferstoShow of 3, only the first three
            // are used.
            var offers = (from o in offerDefinition.Offers where o.CoBrands.Select(x => x.ToLower()).ToList().Contains(cobrand.ToLower()) select o).Take(offerDefinition.MaxofferstoShow).ToList();
            var productCollection = new ProductCollection();
            // The returned definition carries only the filtered Products; its other fields keep
            // whatever its constructor sets.
            var cobrandSpecificOffer = new OfferDefinition();
            foreach (var o in offers)
            {
                foreach (string p in o.ProductNames)
                {
                    // Product names match exactly and case-sensitively; names with no matching
                    // product are skipped.
                    Product prod = offerDefinition.Products.FirstOrDefault(x => x.ProductName == p);
                    // Remove the product if it's already installed
                    if (prod != null)
                    {
                        var installedAlready = IsProductInstalledAlready(prod);
                        if (!installedAlready)
                        {
                            productCollection.Add(prod);
                        }
                    }
                }
            }

            if (productCollection != null)
            {
                cobrandSpecificOffer.Products = productCollection;

            }
            return cobrandSpecificOffer;
        }

        public bool IsProductInstalledAlready(Product p)
        {
            var detected = false;

            // Null detections are skipped, the first match stops the loop, and a product with no
            // detections counts as not installed.
            foreach (var detection in p.ProducDetections)
            {
                if (detection != null)
                {
                    detected = IsProductInRegistry(detection);
                    if (detected)
                        break;
                }
            }
            return detected;
        }

        private bool IsProductInRegistry(ProducDetection p)
        {
            var value = Registry.RegistryHelper.GetFromRegistry(p.RegistryRoot, p.RegistrySubkeyPath, p.RegistryKey);
            if(string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Values compare case-insensitively; a missing or empty registry value already
            // returned false above.
            if (p.RegistryValue.ToUpper() == value.ToUpper())
            {
                return true;
            }
            return false;
        }

        public async Task<bool> DownloadEvaluatedCobrandOffers(string cobrand)
        {            
            var offerDefinition = await EvaluateCobrandOffers(cobrand).ConfigureAwait(false);
            // Saved before any download, even when no products remain, so the stored definition
            // always reflects the latest evaluation.
            DiskStorageHelper.SaveToDisk<OfferDefinition>(offerDefFileName, offerDefinition);

            if(offerDefinition.Products != null && offerDefinition.Products.Count > 0)
            {                
                foreach(var prod in offerDefinition.Products)
                {
                    // The bool from each download is not checked, so true is returned once every
                    // download has been awaited, whatever their results.
                    await DiskStorageHelper.DownloadFileToDisk(prod.FirstTimeInstall.DownloadURL, prod.FirstTimeInstall.LocalFileName).ConfigureAwait(false);
                }
                return true;
            }
            return false;
        }

        public ProductCollection GetProductCollectionFromStorage()
        {
            OfferDefinition o = DiskStorageHelper.GetFromStorage<OfferDefinition>(offerDefFileName);
            // With no stored file, o is null here and reading Products throws
            // NullReferenceException.
            return o.Products;
        }
    }
}
