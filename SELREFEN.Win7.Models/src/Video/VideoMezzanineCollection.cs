/*
 * Collects VideoMezzanine items, with a constructor and AddRange that append a sequence in order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Video
{
    public class VideoMezzanineCollection : Collection<VideoMezzanine>
    {
        public VideoMezzanineCollection() { }
        public VideoMezzanineCollection(IEnumerable<VideoMezzanine> mezz)
        {
            // Items are added one at a time in enumeration order; null elements are kept, while a
            // null sequence throws.
            foreach (var m in mezz) this.Add(m);
        }

        public void AddRange(IEnumerable<VideoMezzanine> mezz)
        {
            foreach (var m in mezz) this.Add(m);
        }
    }
}
