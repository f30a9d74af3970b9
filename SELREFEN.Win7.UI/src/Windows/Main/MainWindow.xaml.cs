using System;
using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls;
using SELREFEN.Win7.UI.Controls.Daily;
using SELREFEN.Win7.UI.Controls.Hourly;
using SELREFEN.Win7.UI.Controls.Maps;
using SELREFEN.Win7.UI.Controls.Now;
using SELREFEN.Win7.UI.Controls.Seasonal;
using SELREFEN.Win7.UI.Controls.Video;

namespace SELREFEN.Win7.UI.Windows.Main
{
    /// <summary>
    /// The program's one window: background, nav bar, header, body, ad, promo bar, a full-screen
    /// host and an overlay host. ChangeMainWindow puts a page in one of the hosts; closing the
    /// window leaves the program running in the tray.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The page in the body or full-screen host, kept static because it is read off the UI
        /// thread; null while no window is open.
        /// </summary>
        private static Type currentPageType;

        public MainWindow()
        {
            InitializeComponent();
            IsOpen = true;
            Width = AppServices.Settings.LocalSettings.MainWindowSize.Width;
            Height = AppServices.Settings.LocalSettings.MainWindowSize.Height;

            // Registered here, not on Loaded, since a message may arrive before the window shows.
            Messenger.Register<ChangeMainWindow>(OnChangeMainWindow);
            Messenger.Register<RemoveDisplayOverlay>(OnRemoveDisplayOverlay);
            Closed += OnClosed;
        }

        /// <summary>
        /// A full-screen page with its parameter.
        /// </summary>
        public MainWindow(Type controlType, object dataParameter)
            : this()
        {
            ShowPage(new ChangeMainWindow { ControlType = controlType, DataParameter = dataParameter, IsFullScreen = true, ShowHeader = false, ShowFooter = false, ShowBody = false, ShowAd = false });
        }

        public MainWindow(Type controlType, bool showHeader, bool showFooter, bool showBody, bool isFullScreen)
            : this()
        {
            ShowPage(new ChangeMainWindow { ControlType = controlType, ShowHeader = showHeader, ShowFooter = showFooter, ShowBody = showBody, IsFullScreen = isFullScreen, ShowAd = !isFullScreen });
        }

        /// <summary>
        /// True from construction until the window closes.
        /// </summary>
        public static bool IsOpen { get; private set; }

        public static Type GetCurrentPageType()
        {
            return currentPageType;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            Messenger.UnRegister<ChangeMainWindow>(OnChangeMainWindow);
            Messenger.UnRegister<RemoveDisplayOverlay>(OnRemoveDisplayOverlay);
            IsOpen = false;
            currentPageType = null;
        }

        private void OnChangeMainWindow(ChangeMainWindow msg)
        {
            ShowPage(msg);
        }

        private void OnRemoveDisplayOverlay(RemoveDisplayOverlay msg)
        {
            Overlay.Content = null;
        }

        /// <summary>
        /// An overlay keeps the page and layout under it. Any other page replaces the one in the
        /// body or full-screen host and sets the layout from the flags.
        /// </summary>
        private void ShowPage(ChangeMainWindow msg)
        {
            var page = (BaseUserControl)Activator.CreateInstance(msg.ControlType);
            page.ViewModelParameter = msg.DataParameter;

            if (msg.IsOverlay)
            {
                Overlay.Content = page;
                return;
            }

            currentPageType = msg.ControlType;
            Body.Content = msg.IsFullScreen ? null : page;
            FullScreen.Content = msg.IsFullScreen ? page : null;

            // The nav bar stays loaded on full-screen pages, so promos can select its buttons;
            // it is hidden until the first-launch wizard is completed.
            NavBar.Visibility = GetVisibility(AppServices.Settings.LocalSettings.IsFTLWizardCompleted);
            Header.Visibility = GetVisibility(msg.ShowHeader == true && !msg.IsFullScreen);
            Body.Visibility = GetVisibility(msg.ShowBody && !msg.IsFullScreen);
            FullScreen.Visibility = GetVisibility(msg.IsFullScreen);
            Footer.Visibility = GetVisibility(msg.ShowFooter && !msg.IsFullScreen);
            Ad.Visibility = GetVisibility(msg.ShowAd);

            // Sent once the page is set, so the banner takes the new page's slot.
            Messenger.Send(new RefreshBannerAd());
        }

        private static Visibility GetVisibility(bool isVisible)
        {
            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Each nav button opens its page with the layout the App gives it as a start page.
        /// </summary>
        private void NavClicked(object sender, RoutedEventArgs e)
        {
            switch (((ContentControl)sender).Content.ToString())
            {
                case "NOW":
                    Messenger.Send(new ChangeMainWindow { ControlType = typeof(NowCtrl), ShowHeader = false });
                    break;
                case "HOURLY":
                    Messenger.Send(new ChangeMainWindow { ControlType = typeof(HourlyMain) });
                    break;
                case "DAILY":
                    Messenger.Send(new ChangeMainWindow { ControlType = typeof(DailyMain) });
                    break;
                case "SEASONAL":
                    Messenger.Send(new ChangeMainWindow { ControlType = typeof(SeasonalMain) });
                    break;
                case "MAPS":
                    Messenger.Send(new ChangeMainWindow { ControlType = typeof(MapsMain), ShowHeader = false, ShowFooter = false, ShowBody = false, IsFullScreen = true, ShowAd = false });
                    break;
                case "VIDEO":
                    Messenger.Send(new ChangeMainWindow { ControlType = typeof(VideoMain), ShowHeader = false, ShowFooter = false, ShowBody = false, IsFullScreen = true, ShowAd = false });
                    break;
            }
        }
    }
}
