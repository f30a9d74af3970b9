/*
 * Data shapes for download offers: an OfferDefinition holds offers, each naming co-brands and
 * product names, and products, each with registry detection entries and download details for a
 * first-time install and a forced-upgrade install. Title, checkbox and agreement texts and misc
 * links sit on each product as plain strings.
 */
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Offers
{
    public class DwnldOfferDetails
    {
        /// <summary>
        /// Public fields rather than properties; they start null.
        /// </summary>
        public string DownloadURL;
        public string CmdLineParams;
        public string CmdLineParamsCheckBox;
        public string LocalFileName;
    }

    public class Offer
    {
        public Collection<string> CoBrands{ get; set; }
        public Collection<string> ProductNames { get; set; }
    }

    public class OfferCollection : Collection<Offer>
    {
    }

    public class OfferDefinition
    {
        /// <summary>
        /// Plain field, not a property, set to 2 for every new definition.
        /// </summary>
        public int MaxofferstoShow = 2;

        /// <summary>
        /// Both collections start empty rather than null, so callers can add to them at once.
        /// </summary>
        public OfferDefinition()
        {
            this.Offers = new OfferCollection();
            Products = new ProductCollection();
        }

        public OfferCollection Offers { get; set; }
        public ProductCollection Products {get;set;}
    }

    public class Product
    {
        public string ProductName { get; set; }
        public ProductDetections ProducDetections { get; set; }
        public DwnldOfferDetails FirstTimeInstall { get; set; }
        public DwnldOfferDetails ForcedUpgradeInstall { get; set; }
        public string IAgreeText { get; set; }
        public string MiscText1 { get; set; }
        public string MiscURL1 { get; set; }
        public string MiscText2 { get; set; }
        public string MiscURL2 { get; set; }
        public string MiscText3 { get; set; }
        public string MiscURL3 { get; set; }
        public string ImageURL { get; set; }
        public string CheckBoxText { get; set; }
    }

    public class ProductCollection : Collection<Product>
    {
    }

    public class ProducDetection
    {
        /// <summary>
        /// Each entry names one registry location by root, subkey path, key and value, all as
        /// strings that start null.
        /// </summary>
        public string RegistryRoot;
        public string RegistrySubkeyPath;
        public string RegistryKey;
        public string RegistryValue;
    }

    public class ProductDetections : Collection<ProducDetection>
    {
    }
}
