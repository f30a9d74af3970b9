/*
 * Shows a rotating promo of news videos. When loaded with a VideoRotatorPromo model as its
 * DataContext, it fetches news videos, keeps the first VideoCount of them, and a dispatcher timer
 * steps through them every RotateSeconds, showing each one's image and title. Clicking sends a
 * message that switches the main window to the full-screen video view, with the video on screen as
 * its parameter. Unloading stops the timer and empties the list, so the next load fills it again
 * from the fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows;
using SELREFEN.Win7.Services.Video;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Models.Video;
using System.Windows.Threading;
using SELREFEN.Win7.UI.Controls.Buttons;
using SELREFEN.Win7.UI.Controls.Video;

namespace SELREFEN.Win7.UI.Controls.PromoBar.PromoItems
{
    /// <summary>
    /// Interaction logic for VideoRotatorPromo.xaml
    /// </summary>
    /// 
    public partial class VideoRotatorPromo : BaseUserControl
    {
        /// <summary>
        /// Created once in the constructor. Its interval is set only on load from the model, and it
        /// is started only after TopNews holds at least one video, so ticks run only while there is
        /// something to index.
        /// </summary>
        private readonly DispatcherTimer timer;

        /// <summary>
        /// Index into TopNews of the video on screen.
        /// </summary>
        private int currentItem;

        public VideoRotatorPromo()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.TopNews = new VideoCollection();

            this.timer = new DispatcherTimer();
            this.timer.Tick += this.TimerTicked;

            this.Loaded += this.VideoRotatorPromoLoaded;
            this.Unloaded += this.VideoRotatorPromoUnloaded;
        }

        public VideoCollection TopNews { get; set; }

        public Models.Video.Video CurrentVideo { get; set; }

        private void TimerTicked(object sender, EventArgs e)
        {
            this.currentItem++;
            // Wraps past the last item. For example, with Count 3 and currentItem 2, the increment
            // gives 3, which exceeds 2, so the index resets to 0 and the first video shows again.
            if (this.currentItem > (this.TopNews.Count - 1))
            {
                this.currentItem = 0;
            }

            this.SetNextPromo(this.TopNews[this.currentItem]);
        }

        private void VideoRotatorPromoUnloaded(object sender, RoutedEventArgs e)
        {
            this.timer.Stop();
            this.TopNews.Clear();
        }

        private async void VideoRotatorPromoLoaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as SELREFEN.Win7.Models.Promos.VideoRotatorPromo;
            if (model != null)
            {
                // The interval is set before the fetch, so it is already in place when the timer
                // starts below.
                this.timer.Interval = TimeSpan.FromSeconds(model.RotateSeconds);
                
                // get news videos
                var videoProvider = new VideoProvider();
                VideoCollection newsVideos = await videoProvider.GetNewsVideos();
                if (newsVideos != null)
                {
                    // Take yields at most VideoCount items: fewer if the feed is shorter, and none
                    // if VideoCount is zero or negative.
                    IEnumerable<Models.Video.Video> videos = newsVideos.Take(model.VideoCount);
                    foreach (Models.Video.Video v in videos)
                    {
                        this.TopNews.Add(v);
                    }

                    // With no videos, the timer stays stopped and the image and title are left as
                    // they are.
                    if (this.TopNews.Count == 0)
                    {
                        return;
                    }

                    this.timer.Start();
                    // Shows the first video right away instead of waiting one full interval for
                    // the first tick.
                    this.SetNextPromo(this.TopNews[0]);
                }
            }
        }

        private void SetNextPromo(Models.Video.Video v)
        {
            this.CurrentVideo = v;
            // Image300x175 must be an absolute URI string, because the Uri constructor throws on a
            // null or relative value.
            this.VidImage.Source = new BitmapImage(new Uri(v.Image300x175));
            this.VidTitle.Text = v.Title;
        }

        private void VidRotatorClicked(object sender, RoutedEventArgs e)
        {
            // CurrentVideo is passed as the view's parameter. It is still null if the control is
            // clicked before any video has been shown.
            Messenger.Send(new ChangeMainWindow
            {
                ControlType = typeof(VideoMain),
                ShowBody = false,
                IsFullScreen = true,
                ShowHeader = false,
                ShowFooter = false,
                DataParameter = this.CurrentVideo,
                ShowAd = false
            });

            // The toggle-button selection is changed only after the view-change message has been
            // sent.
            SilverToggleButton.ChangeSelection("VIDEO", "NAVBAR");
        }
    }
}
