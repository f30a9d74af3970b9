/*
 * Shows a theme preview: once loaded, it reads the BkgTheme from its DataContext and sets the
 * Theme image to that theme's first image URL, relative or absolute.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using SELREFEN.Win7.Models.Backgrounds;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard.UserProfile
{
    public partial class ThemesCollection
    {
        public ThemesCollection()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var theme = DataContext as BkgTheme;
            Theme.Source = new BitmapImage(new System.Uri(theme.Images[0].Url,System.UriKind.RelativeOrAbsolute));
        }
    }
}
