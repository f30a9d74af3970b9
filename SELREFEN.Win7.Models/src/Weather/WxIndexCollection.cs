/*
 * A Collection of WxIndex items whose copying constructor and AddRange both pass each input item
 * to Add in order, so duplicates are kept.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Weather
{
    public class WxIndexCollection : Collection<WxIndex>
    {
        public WxIndexCollection()
        {
        }

        /// <summary>
        /// A null data argument throws as soon as the foreach starts; an empty one leaves the
        /// collection empty.
        /// </summary>
        public WxIndexCollection(IEnumerable<WxIndex> data)
        {
            foreach (var x in data)
            {
                this.Add(x);
            }
        }

        public void AddRange(IEnumerable<WxIndex> data)
        {
            foreach(var x in data)
            {
                this.Add(x);
            }
        }
    }
}
