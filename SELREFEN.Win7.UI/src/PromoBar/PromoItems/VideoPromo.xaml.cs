/*
 * Shows a video promo in the bar and hands off to the full video view when it is clicked. On
 * Loaded, the promo model from DataContext decides the mode: with AutoPlay the VideoUrl plays
 * inline, otherwise the still image is shown instead of the player. When playback ends, or when
 * the promo is clicked, the player is hidden and the image shown. A click also stops playback,
 * sends ChangeMainWindow for a full-screen VideoMain without header, footer or ad, and selects
 * VIDEO in the navigation bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Buttons;
using SELREFEN.Win7.UI.Controls.Video;

namespace SELREFEN.Win7.UI.Controls.PromoBar.PromoItems
{
    /// <summary>
    /// Interaction logic for VideoPromo.xaml
    /// </summary>
    public partial class VideoPromo : UserControl
    {
        public VideoPromo()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.VideoPromoLoaded);
        }

        private void VideoPromoLoaded(object sender, RoutedEventArgs e)
        {
            // Without a bound video promo model the control is left in its XAML default state.
            var promo = this.DataContext as SELREFEN.Win7.Models.Promos.VideoPromo;
            if (promo == null)
                return;
            if (!promo.AutoPlay)
            {
                this.VidPlayer.Visibility = Visibility.Collapsed;
                this.VidImage.Visibility = Visibility.Visible;
                return;
            }
            
            // new Uri throws if VideoUrl is null or not a valid absolute URI.
            this.VidPlayer.Source = new Uri(promo.VideoUrl);
            this.VidPlayer.Play();
        }

        private void VideoEnded(object sender, RoutedEventArgs e)
        {
            this.VidPlayer.Visibility = Visibility.Collapsed;
            this.VidImage.Visibility = Visibility.Visible;
        }

        private void VidPromoClicked(object sender, RoutedEventArgs e)
        {
            // Playback is stopped before hiding, so the inline video does not keep running behind
            // the full-screen view.
            this.VidPlayer.Stop();
            this.VidPlayer.Visibility = Visibility.Collapsed;
            this.VidImage.Visibility = Visibility.Visible;
            Messenger.Send<ChangeMainWindow>(new ChangeMainWindow()
                                                                         {
                                                                             ControlType = typeof(VideoMain),
                                                                             ShowBody = false,
                                                                             IsFullScreen = true,
                                                                             ShowHeader = false,
                                                                             ShowFooter = false,
                                                                             ShowAd = false
                                                                         });
            // Keeps the navigation bar selection in step with the main view just switched to.
            SilverToggleButton.ChangeSelection("VIDEO", "NAVBAR");
        }

    }
}
