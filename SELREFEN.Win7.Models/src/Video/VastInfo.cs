/*
 * Holds the data for one VAST video ad: the media URL, duration, companion ad, click-through
 * target and click-tracking URLs. Each VastInfo owns one VastInfoBeacons, which keeps a separate
 * list of tracking URLs for each playback event, such as impression, start, the quartiles,
 * completion, mute, pause and full screen.
 */
using System;
using System.Collections.Generic;
using SELREFEN.Win7.Models.Ads;

namespace SELREFEN.Win7.Models.Video
{
    public class VastInfo
    {
        public VastInfo()
        {
            // Both collections start empty rather than null, so callers can add to them or iterate
            // them without null checks, unless a setter later replaces them.
            Beacons = new VastInfoBeacons();
            ClickTracking = new List<string>();
        }

        public string VideoAdUrl { get; set; }

        /// <summary>
        /// Nothing here derives this flag from VideoAdUrl or the other fields; it is set on its
        /// own.
        /// </summary>
        public bool HasAdInfo { get; set; }

        public TimeSpan Duration { get; set; }

        public VastInfoBeacons Beacons { get; set; }

        public CompanionAd CompanionAd { get; set; }

        public string ClickThruUrl { get; set; }

        public List<string> ClickTracking { get; set; }
    }

    public class VastInfoBeacons
    {
        public VastInfoBeacons()
        {
            // Every event list starts empty. An event with no tracking URLs keeps an empty list,
            // and one event may hold several URLs.
            ImpressionUrl = new List<string>();
            StartUrl = new List<string>();
            FirstQtrUrl = new List<string>();
            MidPointUrl = new List<string>();
            ThirdQtrUrl = new List<string>();
            CompleteUrl = new List<string>();
            MuteUrl = new List<string>();
            UnMuteUrl = new List<string>();
            RewindUrl = new List<string>();
            PauseUrl = new List<string>();
            ResumeUrl = new List<string>();
            FullScreenUrl = new List<string>();
        }

        public List<string> ImpressionUrl { get; set; }

        public List<string> StartUrl { get; set; }

        public List<string> FirstQtrUrl { get; set; }

        public List<string> MidPointUrl { get; set; }

        public List<string> ThirdQtrUrl { get; set; }

        public List<string> CompleteUrl { get; set; }

        public List<string> MuteUrl { get; set; }

        public List<string> UnMuteUrl { get; set; }

        public List<string> RewindUrl { get; set; }

        public List<string> PauseUrl { get; set; }

        public List<string> ResumeUrl { get; set; }

        public List<string> FullScreenUrl { get; set; }
    }
}
