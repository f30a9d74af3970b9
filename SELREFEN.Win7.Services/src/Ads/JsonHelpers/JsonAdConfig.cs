/*
 * Plain property bags that mirror a nested ad configuration. It has refresh timers, ad unit
 * prefixes per region and language, slots with their suffixes and name/value parameters, and a
 * group of URLs. Property names are kept exactly as written.
 */
namespace SELREFEN.Win7.Services.Ads.JsonHelpers
{
    public class JsonAdConfig
    {
        public Timers timers { get; set; }
        public Adunitprefix[] adUnitPrefixes { get; set; }
        public Adslot[] adSlots { get; set; }
        public Gpt_Url gpt_url { get; set; }
    }

    public class Timers
    {
        /// <summary>
        /// Both timer values are whole seconds.
        /// </summary>
        public int mininumRefreshIntervalSeconds { get; set; }
        public int autoRefreshSeconds { get; set; }        
    }

    public class Gpt_Url
    {
        public string adurl { get; set; }
        public string dataman { get; set; }
        public string umuri { get; set; }
        public string videoadurl { get; set; }
    }

    /// <summary>
    /// One prefix entry per region and language pair.
    /// </summary>
    public class Adunitprefix
    {
        public string region { get; set; }
        public string language { get; set; }
        public string adUnitPrefix { get; set; }
    }

    public class Adslot
    {
        public string slotName { get; set; }
        public string adUnitSuffix { get; set; }

        /// <summary>
        /// A per-slot flag carried alongside the slot's suffix and parameters.
        /// </summary>
        public bool requiresAdRefresh { get; set; }
        public Parameter[] parameters { get; set; }
    }

    public class Parameter
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
