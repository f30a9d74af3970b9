using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELREFEN.Win7.Models.Video
{
    /// <summary>
    /// A single clip. Identity, ordering and hashing all go by VideoUrl alone.
    /// </summary>
    public class Video : AbstractModel, IComparable, IResizable
    {
        private bool isPlaying = false;
        /// <summary>
        /// Strings start empty rather than null, so CompareTo, Equals and GetHashCode do not fail
        /// on a new instance.
        /// </summary>
        public Video()
        {
            this.VideoUrl = string.Empty;
            this.Title = string.Empty;
            this.Description = string.Empty;
            this.Image122x92 = string.Empty;
            this.Keywords = new string[0];
        }

        public long? ClipId { get; set; }

        /// <summary>
        /// URL of the video to play
        /// </summary>
        public string VideoUrl { get; set; }
        
        /// <summary>
        /// VAST Data that was output from ad service if there was one before the video was played
        /// </summary>
        public VastInfo VastData { get; set; }
        
        public VideoType Type { get; set; }
        public string Title { get; set; }
        public double Duration { get; set; }
        public string Description { get; set; }
        public string Image122x92 { get; set; }
        public string Image300x175 { get;set; }
        public int Position { get; set; }
        public string RegionCode { get; set; }
        /// <summary>
        /// For view model to show when mouse is over
        /// </summary>
        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                isPlaying = value;
                RaisePropertyChanged("IsPlaying");
            }
        }
        public int? DMA { get; set; }

        public string[] Keywords { get; set; }

        /// <summary>
        /// Orders videos by VideoUrl. A null or non-Video argument sorts before this one. This
        /// instance's VideoUrl must not be null.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var vid = obj as Video;
            if (vid == null) return 1;

            return this.VideoUrl.CompareTo(vid.VideoUrl);
        }

        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        
        /// <summary>
        /// Two videos with the same VideoUrl are equal whatever their other fields, which keeps
        /// this consistent with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Video;
            if (other == null) return false;
            return other.VideoUrl == this.VideoUrl;
        }
        public override int GetHashCode()
        {
            return this.VideoUrl.GetHashCode();
        }
    }

    /// <summary>
    /// Videos with a wrap-around cursor. The cursor starts at -1, so Current is only valid after a
    /// MoveNext or MovePrevious call.
    /// </summary>
    public class VideoCollection : ObservableCollection<Video>
    {
        private int index = -1;
        public VideoCollection() { }

        public VideoCollection(IEnumerable<Video> vids)
        {
            foreach(var v in vids) this.Add(v);
        }

        public DateTime RefreshedOn { get; set; }
        public Video Current
        {
            get
            {
                return this[index];
            }
        }
        public bool HasNational
        {
            get
            {
                return this.Count(o => o.Type == VideoType.National) > 0;
            }
        }
        public bool HasRegional
        {
            get
            {
                return this.Count(o => o.Type == VideoType.Regional) > 0;
            }
        }
        public bool HasLocal
        {
            get
            {
                return this.Count(o=>o.Type == VideoType.Local) > 0;
            }
        }
        public bool HasTopStory
        {
            get
            {
                return this.Count(o => o.Type == VideoType.TopStory) > 0;
            }
        }

        public bool HasVideos
        {
            get
            {
                return this.Count > 0;
            }
        }

        public void AddRange(IEnumerable<Video> vids)
        {
            foreach(var v in vids) this.Add(v);
        }
        /// <summary>
        /// Increments the current index of video
        /// </summary>
        public void MoveNext()
        {
            // Wraps to the start. With 3 items, moving next from index 2 returns to 0.
            index++;
            if(index >= this.Count())
            {
                index = 0;
            }
        }

        /// <summary>
        /// Decrements the current index of video
        /// </summary>
        public void MovePrevious()
        {
            // Wraps to the end. From index 0, the initial -1 or an index left past the end by a
            // shrunk list, with 3 items, this moves to 2. On an empty collection the index stays
            // at -1.
            index--;
            if(index < 0 || index >= this.Count())
            {
                index = this.Count() - 1;
            }
        }

        /// <summary>
        /// Retrieves the next X amount of items
        /// </summary>
        public VideoCollection NextItems(int x)
        {
            var list = new VideoCollection();
            for (int i = 0; i <= (x-1) && this.Count > 0; i++)
            {
                MoveNext();
                list.Add(this[index]);
            }
            return list;
        }

        /// <summary>
        /// Retrieves the previous x amount of items from current index
        /// </summary>
        public VideoCollection PreviousItems(int x)
        {
            var list = new VideoCollection();
            for (int i = 0; i <= (x - 1) && this.Count > 0; i++)
            {
                MovePrevious();
                list.Add(this[index]);
            }
            return list;
        }
    }
}
