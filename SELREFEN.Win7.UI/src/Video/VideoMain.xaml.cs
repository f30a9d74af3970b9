using System;
using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Video
{
    /// <summary>
    /// The video page. It plays what VideoPlay names, the clip's pre-roll ad first when it has
    /// one, and sends VideoComplete when the clip ends.
    /// </summary>
    public partial class VideoMain : BaseUserControl
    {
        private Models.Video.Video clip;
        private bool isAdPlaying;

        public VideoMain()
        {
            InitializeComponent();
            // Registered here, not on Loaded: the view model's Load, which runs first on Loaded,
            // may already send the first VideoPlay.
            Messenger.Register<VideoPlay>(OnVideoPlay);
            Unloaded += VideoMainUnloaded;
        }

        void VideoMainUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.UnRegister<VideoPlay>(OnVideoPlay);
        }

        private void OnVideoPlay(VideoPlay msg)
        {
            clip = msg.VideoToPlay;
            isAdPlaying = clip.VastData != null && !string.IsNullOrEmpty(clip.VastData.VideoAdUrl);
            Play(isAdPlaying ? clip.VastData.VideoAdUrl : clip.VideoUrl);
        }

        private void Play(string url)
        {
            Uri source;
            if (!Uri.TryCreate(url, UriKind.Absolute, out source))
                return;
            Player.Source = source;
            Player.Play();
        }

        private void PlayerMediaEnded(object sender, RoutedEventArgs e)
        {
            if (isAdPlaying)
            {
                isAdPlaying = false;
                Play(clip.VideoUrl);
            }
            else
            {
                Messenger.Send(new VideoComplete());
            }
        }

        private void VideoSelected(object sender, SelectionChangedEventArgs e)
        {
            ((VideoMainViewModel)ViewModel).SelectionChanged(VideoListBox.SelectedItem as Models.Video.Video);
        }
    }
}
