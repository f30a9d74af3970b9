/*
 * Shows a theme preview: when loaded, it reads the BkgTheme from its DataContext and loads the
 * first image's Url into the Theme image.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using SELREFEN.Win7.Models.Backgrounds;

namespace SELREFEN.Win7.UI.Controls.Settings.Theme
{
    /// <summary>
    /// Interaction logic for ThemesCollection.xaml
    /// </summary>
    public partial class ThemesCollection : BaseUserControl
    {

        public ThemesCollection()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            BkgTheme theme = this.DataContext as BkgTheme;

            // RelativeOrAbsolute accepts both relative and absolute Url strings.
            Theme.Source = new BitmapImage(new Uri(theme.Images[0].Url, UriKind.RelativeOrAbsolute));
            
        }
    }
}
