/*
 * Keeps a list of video clips for one category (news, forecast or on-TV), tracks which clip is
 * playing, and drives playback by sending messages. Load fetches the news list, subscribes to
 * completion and location-change messages, and UnLoad removes those subscriptions. Each reload
 * replaces VideoList, clears NowPlaying and calls ShowNextVideo, which fetches ad data for the
 * chosen clip, sends VideoPlay and, when there is a companion ad, RefreshCompanionAd, then flags
 * the playing clip. ReloadVideos, ShowNextVideo and SelectionChanged are async void, so callers go
 * on before their awaited fetches finish.
 */
namespace SELREFEN.Win7.UI.Controls.Video
{
    using SELREFEN.Win7.Models.Messages;
    using SELREFEN.Win7.Models.Metrics;
    using SELREFEN.Win7.Models.Video;
    using SELREFEN.Win7.Services;
    using SELREFEN.Win7.Services.Ads;
    using SELREFEN.Win7.Services.Messaging;
    using SELREFEN.Win7.Services.Video;

    public class VideoMainViewModel : BaseViewModel
    {
        private Video nowPlaying;
        private Video upNext;
        private VideoCollection videoList;
        /// <summary>
        /// Holds the current category so that location updates trigger a reload only while
        /// forecasts are shown.
        /// </summary>
        private VideoType videoType = VideoType.News;

        public VideoMainViewModel()
        { 
            // Starting with an empty list lets ShowNextVideo read VideoList.Count before any clips
            // have loaded.
            this.VideoList = new VideoCollection();
        }

        public VideoCollection VideoList
        {
            get
            {
                return this.videoList;
            }
            set
            {
                this.videoList = value;
                this.RaisePropertyChanged("VideoList");
            }
        }

        public Video NowPlaying
        {
            get
            {
                return this.nowPlaying;
            }
            set
            {
                this.nowPlaying = value;
                this.RaisePropertyChanged("NowPlaying");
            }
        }

        public Video UpNext
        {
            get
            {
                return this.upNext;
            }
            set
            {
                this.upNext = value;
                this.RaisePropertyChanged("UpNext");
            }
        }

        public RelayCommand ShowNextVideoCmd
        {
            // Each read of this property builds a new RelayCommand instance.
            get { return new RelayCommand(() => this.ShowNextVideo()); }
        }

        public RelayCommand ChangeCategoryCmd
        {
            get { return new RelayCommand((cat) => this.ChangeCategory(cat)); }
        }

        public override void Load()
        {
            base.Load();

            // If DataParameter is not a Video, the cast yields null and playback starts from the
            // first clip of the list.
            this.ReloadVideos(VideoType.News, this.DataParameter as Video);

            // ReloadVideos is async void, so these registrations can happen while the list is
            // still loading.
            Messenger.Register<VideoComplete>(this.OnVideoComplete);
            Messenger.Register<ViewLocationUpdated>(this.OnViewLocationUpdated);

            AppServices.Metrics.SendBeacon(BeaconType.VideoNews);
        }

        public override void UnLoad()
        {
            base.UnLoad();

            // These must match the Load registrations, or the handlers keep running after the view
            // unloads.
            Messenger.UnRegister<VideoComplete>(this.OnVideoComplete);
            Messenger.UnRegister<ViewLocationUpdated>(this.OnViewLocationUpdated);
        }

        private void OnViewLocationUpdated(ViewLocationUpdated msg)
        {
            // Only forecast clips depend on CurrentViewLocation, so the other categories ignore
            // location changes.
            if (this.videoType == VideoType.Forecast)
            {
                this.ReloadVideos(this.videoType, null);
            }
        }

        private void OnVideoComplete(VideoComplete msg)
        {
            // Advances to the next clip; at the end of the list ShowNextVideo returns without
            // change, so playback stops.
            this.ShowNextVideo();
            AppServices.Metrics.VideoCompleted();
        }

        /// <summary>
        /// Unlike ShowNextVideo, this sets NowPlaying and sends VideoPlay without fetching ad data
        /// or updating the IsPlaying flags.
        /// </summary>
        public void ShowVideo(Video video)
        {
            if (video == null)
            {
                return;
            }

            this.NowPlaying = video;

            Messenger.Send<VideoPlay>(new VideoPlay()
                    {
                        VideoToPlay = this.NowPlaying
                    });
        }

        public async void ShowNextVideo()
        {
            AdsProvider prov = new AdsProvider();
            if (this.VideoList.Count > 0)
            {
                if (this.NowPlaying == null)
                {
                    VastInfo info = await prov.GetVideoAd(this.VideoList[0].ClipId);
                    Video vid = this.VideoList[0];
                    vid.VastData = info;
                    this.NowPlaying = vid;
                }
                else
                {
                    // Example: with three clips and the one at index 1 playing, index becomes 2
                    // and that clip plays; at index 2 the result 3 exceeds Count - 1, so the
                    // method returns. A NowPlaying not in the list gives IndexOf -1, so index 0
                    // plays.
                    int index = this.VideoList.IndexOf(this.NowPlaying) + 1;
                    if (index <= this.VideoList.Count - 1)
                    {
                        // NowPlaying changes only after the ad lookup completes, so the old clip
                        // stays current while the ad is fetched.
                        VastInfo info = await prov.GetVideoAd(this.VideoList[index].ClipId);
                        Video vid = this.VideoList[index];
                        vid.VastData = info;
                        this.NowPlaying = vid;
                    }
                    else
                    {
                        return;
                    }
                }

                if (this.NowPlaying != null)
                {
                    Messenger.Send<VideoPlay>(new VideoPlay()
                        {
                            VideoToPlay = this.NowPlaying
                        });
                }

                if (this.NowPlaying.VastData != null && this.NowPlaying.VastData.CompanionAd != null)
                {
                    Messenger.Send<RefreshCompanionAd>(new RefreshCompanionAd()
                        {
                            Companion = this.NowPlaying.VastData.CompanionAd
                        });
                }

                // Marks exactly the clips equal to NowPlaying as playing and clears the flag on
                // all others.
                foreach (var vid in this.VideoList)
                {
                    vid.IsPlaying = object.Equals(this.NowPlaying, vid);
                }
            }
        }

        public async void SelectionChanged(Video vid)
        {
            // Ignores a null selection and a re-selection of the clip already playing, so the ad
            // is not fetched again.
            if (vid != null && vid != this.NowPlaying)
            {
                AdsProvider prov = new AdsProvider();

                VastInfo info = await prov.GetVideoAd(vid.ClipId);
                vid.VastData = info;
                this.NowPlaying = vid;

                // Here the companion ad is sent before VideoPlay, the reverse of the order in
                // ShowNextVideo.
                if (this.NowPlaying.VastData != null && this.NowPlaying.VastData.CompanionAd != null)
                {
                    Messenger.Send<RefreshCompanionAd>(new RefreshCompanionAd()
                        {
                            Companion = this.NowPlaying.VastData.CompanionAd
                        });
                }

                if (this.NowPlaying != null)
                {
                    Messenger.Send<VideoPlay>(new VideoPlay()
                        {
                            VideoToPlay = this.NowPlaying
                        });
                }

                foreach (var v in this.VideoList)
                {
                    v.IsPlaying = object.Equals(this.NowPlaying, v);
                }
            }
        }

        private void ChangeCategory(object cat)
        {
            // An unrecognised value keeps the current category but still reloads it, sending no
            // beacon.
            switch (cat.ToString())
            {
                case "Forecast":
                    this.videoType = VideoType.Forecast;
                    AppServices.Metrics.SendBeacon(BeaconType.VideoForecasts);
                    break;
                case "OnTV":
                    this.videoType = VideoType.OnTV;
                    AppServices.Metrics.SendBeacon(BeaconType.VideoOnTV);
                    break;
                case "News":
                    this.videoType = VideoType.News;
                    AppServices.Metrics.SendBeacon(BeaconType.VideoNews);
                    break;
                default:
                    break;
            }

            this.ReloadVideos(this.videoType, null);
        }

        private async void ReloadVideos(VideoType typ, Video startWith)
        {
            VideoProvider prov = new VideoProvider();

            switch (typ)
            {
                case VideoType.Forecast:
                    VideoCollection forecast = new VideoCollection();

                    // The three fetches run one after another; the local clip is fetched only
                    // after the regional list arrives.
                    VideoCollection regional = await prov.GetRegionalForecast(AppServices.Locations.CurrentViewLocation);

                    Video local = await prov.GetLocalForecast(AppServices.Locations.CurrentViewLocation);

                    VideoCollection national = await prov.GetNationalVideos();

                    // Forecast list order: the local clip first, when the location's market has
                    // one, then regional, then national clips.
                    if (local != null)
                        forecast.Add(local);
                    forecast.AddRange(regional);
                    forecast.AddRange(national ?? new VideoCollection());

                    this.VideoList = forecast;
                    break;

                case VideoType.OnTV:
                    // A null result becomes an empty list so later Count, Remove and Insert calls
                    // have a collection to work on.
                    this.VideoList = await prov.GetOnTVVideos() ?? new VideoCollection();
                    break;

                case VideoType.News:
                    this.VideoList = await prov.GetNewsVideos() ?? new VideoCollection();
                    break;

                // Any other type leaves VideoList unchanged, but playback still restarts from its
                // first clip below.
                default:
                    break;
            }

            if (startWith != null)
            {
                // Remove then Insert keeps startWith in the list once, at the front: for [A, B, C]
                // with startWith C the list becomes [C, A, B]; a clip not in the list is just
                // added first.
                this.videoList.Remove(startWith);
                this.videoList.Insert(0, startWith);
            }

            // Clearing NowPlaying makes ShowNextVideo pick index 0, which is startWith when one
            // was given.
            this.NowPlaying = null;
            this.ShowNextVideo();
        }
    }
}
