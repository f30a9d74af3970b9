/*
 * Supplies the theme page with the server's theme list and the entry matching the stored theme
 * type. Both are null until Load runs, and only SelectedTheme raises change notification.
 */
using System.Linq;
using SELREFEN.Win7.Models.Backgrounds;
using AppServices = SELREFEN.Win7.Services.AppServices;

namespace SELREFEN.Win7.UI.Controls.Settings.Theme
{
    public class ThemeViewModel : BaseViewModel
    {
        private BkgTheme selectedTheme;

        /// <summary>
        /// The selection is the server theme whose Type equals the stored BkgThemeType. With no
        /// match, SelectedTheme is null.
        /// </summary>
        public override void Load()
        {
            base.Load();

            ThemeCollection = new BkgThemeCollection();
            SelectedTheme = new BkgTheme();

            ThemeCollection = new BkgThemeCollection(AppServices.Settings.ServerSettings.BkgThemes);

            // If several server themes share a Type, FirstOrDefault picks the first one in server
            // order.
            SelectedTheme = AppServices.Settings.ServerSettings.BkgThemes.FirstOrDefault(o => o.Type == AppServices.Settings.LocalSettings.BkgThemeType);
        }

        public BkgThemeCollection ThemeCollection { get; set; }

        public BkgTheme SelectedTheme
        {
            get { return selectedTheme; }
            set
            {
                selectedTheme = value;
                // The theme page's selection handler reads this selection's Type and compares it
                // with the stored theme type.
                RaisePropertyChanged("SelectedTheme");
            }
        }
    }
}
