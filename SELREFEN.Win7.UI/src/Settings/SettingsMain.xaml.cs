/*
 * Hosts the settings overlay. On load it shows the root settings list and asks for the browser to
 * be hidden; on unload it asks for the browser to be shown again, both through BrowserDisplay
 * messages. Closing the overlay, either with the close button or through the CloseSelector mouse
 * handler, sends RemoveDisplayOverlay.
 */
using System.Windows;
using System.Windows.Input;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Models.Messages;

namespace SELREFEN.Win7.UI.Controls.Settings
{
    /// <summary>
    /// Interaction logic for SettingsMain.xaml
    /// </summary>
    public partial class SettingsMain : BaseUserControl
    {

        #region Constructors (1) 

        public SettingsMain()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(SettingsMainLoaded);
            this.Unloaded += new RoutedEventHandler(SettingsMainUnloaded);
        }

        void SettingsMainUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Send(new BrowserDisplay() { IsVisible = true });
        }

        void SettingsMainLoaded(object sender, RoutedEventArgs e)
        {
            LoadSettingsList();
            Messenger.Send(new BrowserDisplay() { IsVisible = false });
        }

        #endregion Constructors 

        #region Methods (5) 

        // Private Methods (5) 

        private void CloseSelector(object sender, MouseButtonEventArgs e)
        {
            Messenger.Send(new RemoveDisplayOverlay());
        }

        private void SuppressClose(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse event handled so it stops routing to elements further out, such as
            // one wired to CloseSelector.
            e.Handled = true;
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            LoadSettingsList();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Messenger.Send(new RemoveDisplayOverlay());
        }

        private void LoadSettingsList()
        {
            Title.Text = "Settings";
            // The list receives the content host, the title and the back button so it can replace
            // itself with a sub-page.
            ListSettings.Content = new SettingsList(ListSettings, Title, Back);
            Back.Visibility = Visibility.Hidden;
        }

        #endregion Methods 
    }
}
