using System.Linq;
using SELREFEN.Win7.Models.Backgrounds;
using SELREFEN.Win7.Models.Promos;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Settings
{
    public class ServerSettings : AbstractModel
    {
        /// <summary>
        /// The defaults give usable values before any server response: an empty promo schedule, one
        /// built-in background theme and the "now" start page.
        /// </summary>
        public ServerSettings()
        {
            PromoList = new ScheduledPromos();
            BkgTheme t = new BkgTheme();
            // This built-in image keeps BkgThemes from being empty when the server supplies no
            // themes.
            t.Images.Add(new BkgImage
                             {
                                 ImageName = "Default.jpg",
                                 Url = @"/SELREFEN.Win7.UI;component/Assets/Themes/Default.jpg"
                             });
            BkgThemes = new BkgThemeCollection 
            {
                t
            };

            // Start page key used when the server does not name one.
            StartPage = "now";
        }

        public string StartPage { get; set; }

        /// <summary>
        /// Verison number relies heavily on the manifest
        /// </summary>
        public Installation.Version CurrentVersion { get; set; }

        /// <summary>
        /// Uses this if we require a user to upgrade
        /// </summary>
        public bool ForceUpgrade { get; set; }

        /// <summary>
        /// URL of where to download upgrade manifest
        /// </summary>
        public string UpgradeBatUrl { get; set; }

        /// <summary>
        /// This is a root URL of map overlay images  
        /// </summary>
        public string MapTileImagesUrl { get; set; }
        
        /// <summary>
        /// URL that contains the bat's upgrade manifest
        /// </summary>
        public string UpgradeManifestUrl { get; set; }
        
        /// <summary>
        /// Advertising configuration URL.  When received from client settings service, this will resemble JSON string for the client application to load the ads as instruction by the config.
        /// </summary>
        public string AdvertisingConfig { get; set; }
        
        /// <summary>
        /// Configuration for metrics and reporting location of the API
        /// </summary>
        public string MetricConfig { get; set; }
        
        /// <summary>
        /// Server address to DS2 (forecast data, compression and images services)
        /// </summary>
        public string DS2ServerAddress { get; set; }
        
        public string DS2ApiKey { get; set; }
        
        public string BingApiKey { get; set; }
        
        /// <summary>
        /// Offer configuration URL.  When received from client settings service, this will resemble JSON string for the client application to load and display the offer as instructed by the config.
        /// </summary>
        public string OfferConfig { get; set; }
        
        /// <summary>
        /// EULA configuration URL.
        /// </summary>
        public string EULAConfig { get; set; }
        
        /// <summary>
        /// Beauty tip config URL
        /// </summary>
        public string BeautyTipConfig { get; set; }
        
        /// <summary>
        /// Scheduled promos
        /// </summary>
        public ScheduledPromos PromoList { get; set; }
        
        public BkgThemeCollection BkgThemes { get; set; }
        
        public string TileSeriesListUrl { get; set; }
        
        /// <summary>
        /// URL of the dynamic content.
        /// </summary>
        public string MapServerUrl { get; set; }
        
        public string MapLegendUrl { get; set; }
        
        public Season CurrentSeason { get; set; }
        
        public SeasonalAllergy CurrentAllergy { get; set; }
    }
}
