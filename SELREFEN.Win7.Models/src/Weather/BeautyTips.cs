/*
 * Groups text tips, each optionally numbered, under a season.
 */
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Weather
{
    public class BeautyTips : AbstractModel
    {
        public BeautyTips()
        {
            Tips = new TipsCollection();
        }
        public Season Season { get; set; }
        /// <summary>
        /// The property is typed as Collection&lt;Tip&gt;, so any Collection&lt;Tip&gt; can be
        /// assigned, not only a TipsCollection.
        /// </summary>
        public Collection<Tip> Tips { get; set; }
    }

    public class Tip
    {
        public int? Number { get; set; }
        public string Text { get; set; }
    }

    public class TipsCollection : Collection<Tip> { }
}
