/*
 * Reads a VAST XML response into a single VastInfo. When the response contains a VASTAdTagURI, the
 * wrapper's tag URI is downloaded, the wrapper's own creative data is merged in, and the
 * downloaded text is parsed recursively. Inline documents are then read for impressions, tracking
 * beacons, the click-through, the MP4 media file, the duration and an optional companion ad. The
 * vi field is shared across every level of that chain, so its lists collect entries from each
 * document.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SELREFEN.Win7.Models.Ads;
using SELREFEN.Win7.Models.Video;

namespace SELREFEN.Win7.Services.Ads.VastHelpers
{
    public class VastParser : AbstractDataProvider
    {
        /// <summary>
        /// Element name whose presence marks a wrapper response that points at another VAST
        /// document.
        /// </summary>
        private const string VWrapper = "VASTAdTagURI";

        /// <summary>
        /// Created in the constructor and reused for the parser's lifetime, so beacon and
        /// click-tracking lists keep growing across calls on the same instance.
        /// </summary>
        private VastInfo vi;

        public VastParser()
        {
            vi = new VastInfo();
        }

        public async System.Threading.Tasks.Task<VastInfo> ParseVastResponse(string response)
        {
            var doc = XDocument.Parse(response);			
            
            // The check runs on the raw text. If the text mentions the name but no such element
            // exists, the FirstOrDefault below yields null and the method returns null.
            if (response.Contains(VWrapper))
            {
                var vAd = (from xml in doc.Descendants(VWrapper) select xml).FirstOrDefault();

                if (vAd == null) return null;

                var xmlString = await DownloadString(new Uri(vAd.Value)).ConfigureAwait(false);
                // The wrapper pass runs before the recursion so that its click tracking and event
                // beacons land in vi ahead of the inline document's. Its success result is not
                // used.
                BuildVastInfo(doc, true);
                return await ParseVastResponse(xmlString).ConfigureAwait(false);
            }     
             
            // Returns the shared vi with everything gathered along the chain, or null when the
            // final document lacks an InLine, a Linear or an MP4 media file.
            return BuildVastInfo(doc, false) ? vi : null;
        }
        
        private bool BuildVastInfo(XDocument doc, bool isWrapper)
        {
            // Wrapper documents are searched from their Creative element, and inline documents
            // from InLine.
            string child = isWrapper ? "Creative" : "InLine";           
            
            if (vi == null)
            {
                vi = new VastInfo();                
            }

            var creative = doc.Descendants(child).FirstOrDefault();
            if (creative == null)
            {
                return false;
            }

            var linear = creative.Descendants("Linear").FirstOrDefault();
            if (linear == null)
            {
                return false;
            }

            var tracking = creative.Descendants("ClickTracking").FirstOrDefault();

            if(tracking != null)
            { 
                vi.ClickTracking.Add(tracking.Value);
            }
            
            foreach (var tracker in doc.Descendants("Impression"))
            {
                // Impression URLs are taken only from the non-wrapper document, so a wrapper's
                // impressions are skipped.
                if (!string.IsNullOrEmpty(tracker.Value) && !isWrapper)
                {
                    vi.Beacons.ImpressionUrl.Add(ParseString(tracker));
                }
            }
 
            var trackingEvents = linear.Descendants("Tracking");
            foreach (var element in trackingEvents)
            {
                var att = element.Attributes("event").FirstOrDefault();
                if (att == null)
                {
                    continue;                       
                }

                // Event names are matched case-sensitively. Any other event value is ignored.
                switch (att.Value)
                {
                    case "complete":
                        vi.Beacons.CompleteUrl.Add(element.Value);
                        break;
                    case "firstQuartile":
                        vi.Beacons.FirstQtrUrl.Add(element.Value);
                        break;
                    case "fullscreen":
                        vi.Beacons.FullScreenUrl.Add(element.Value);
                        break;
                    case "midpoint":
                        vi.Beacons.MidPointUrl.Add(element.Value);
                        break;
                    case "mute":
                        vi.Beacons.MuteUrl.Add(element.Value);
                        break;
                    case "unmute":
                        vi.Beacons.UnMuteUrl.Add(element.Value);
                        break;
                    case "pause":
                        vi.Beacons.PauseUrl.Add(element.Value);
                        break;
                    case "resume":
                        vi.Beacons.ResumeUrl.Add(element.Value);
                        break;
                    case "rewind":
                        vi.Beacons.RewindUrl.Add(element.Value);
                        break;
                    case "start":
                        vi.Beacons.StartUrl.Add(element.Value);
                        break;
                    case "thirdQuartile":
                        vi.Beacons.ThirdQtrUrl.Add(element.Value);
                        break;
                }
            }
               
            var clkThru = linear.Descendants("ClickThrough").FirstOrDefault();
            // Prefers the first MP4 at height 1080 and otherwise falls back to the first MP4 of
            // any height. With an MP4 at 720, a WebM and an MP4 at 1080, the 1080 file is chosen.
            // With an MP4 at 720 and a WebM, the 720 file is chosen.
            var videoAdUrl = linear.Descendants("MediaFile").FirstOrDefault(o => o.Attribute("type").Value == "video/mp4" && o.Attribute("height").Value == "1080"); 
                        
            if (videoAdUrl == null)
            {
                videoAdUrl = linear.Descendants("MediaFile").FirstOrDefault(o => o.Attribute("type").Value == "video/mp4"); 
            }
            
            if (videoAdUrl == null)
            {
                return false;
            }

            vi.Duration = ParseTimeSpan(linear.Descendants("Duration").FirstOrDefault());

            var companion = creative.Descendants("Companion").FirstOrDefault();
            // Copying the companion into its own document limits BuildCompanionAd's searches to
            // that one companion.
            var cAd = companion == null ? null : BuildCompanionAd(new XDocument(companion));

            vi.ClickThruUrl = ParseString(clkThru);
            vi.VideoAdUrl = ParseString(videoAdUrl);
            vi.CompanionAd = cAd;

            return true;
        }

        /// <summary>
        /// Each missing resource becomes an empty string rather than null.
        /// </summary>
        private CompanionAd BuildCompanionAd(XDocument doc)
        {
            var staticResource = doc.Descendants("StaticResource").FirstOrDefault();
            var clickThrough = doc.Descendants("CompanionClickThrough").FirstOrDefault();
            var htmlResource = doc.Descendants("HTMLResource").FirstOrDefault();

            return new CompanionAd
            {
                AdUrl = staticResource == null ? string.Empty : staticResource.Value,
                ClickThruUrl = clickThrough == null ? string.Empty : clickThrough.Value,
                AdScript = htmlResource == null ? string.Empty : htmlResource.Value
            };
        }
    }
}
