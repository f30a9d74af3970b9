/*
 * Cross-fades the background between two image elements whenever the current background changes.
 * On load it subscribes to BackgroundImageUpdated and shows the current background, and on unload
 * it unsubscribes. ChangeImage loads the new bitmap into the hidden element, flips the flag and
 * starts that element's storyboard.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using SELREFEN.Win7.Models.Messages;
using static SELREFEN.Win7.Services.AppServices;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Background
{
    public partial class BkgImager
    {
        private bool imgCtr1Active = true;
        /// <summary>
        /// Starts 40 seconds in the past so the first ChangeImage on load passes the one-second
        /// throttle.
        /// </summary>
        private DateTime lastImgUpdate = DateTime.Now.AddSeconds(-40);

        public BkgImager()
        {
            InitializeComponent();
            Loaded += BkgImagerLoaded;
            Unloaded += BkgImagerUnloaded;
        }

        void BkgImagerUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.UnRegister<BackgroundImageUpdated>(OnBkgUpdated);
        }
        void BkgImagerLoaded(object sender, RoutedEventArgs e)
        {
            Messenger.Register<BackgroundImageUpdated>(OnBkgUpdated);
            ChangeImage(BackgroundThemes.CurrentBkg.Url);
        }

        void OnBkgUpdated(BackgroundImageUpdated msg)
        {
            ChangeImage(msg.NewImage.Url);
        }

        private void ChangeImage(string url)
        {
            // Two updates 0.5 s apart: the second is dropped and never retried.
            if (lastImgUpdate.AddSeconds(1) > DateTime.Now) return;
            lastImgUpdate = DateTime.Now;

            var bitmap = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
            var img = imgCtr1Active ? Img2 : Img1;
            imgCtr1Active = !imgCtr1Active;
            
            img.Source = bitmap;

            if (imgCtr1Active)
                ShowImg1.Storyboard.Begin(this);
            else
                ShowImg2.Storyboard.Begin(this);
        }
    }
}
