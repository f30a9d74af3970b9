/*
 * Ad configuration model: an AdConfig holds region, language, ad unit prefix and parameter strings
 * plus a list of AdSlot entries, and each slot has a name, an ad unit suffix, a refresh flag and
 * its own name/value parameters.
 */
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Ads
{
    public class AdSlotCollection : Collection<AdSlot>
    {
    } 

    public class AdConfig
    {
        /// <summary>
        /// Collections are created here so a new config or slot can take items without null checks.
        /// </summary>
        public AdConfig()
        {
            AdSlots = new AdSlotCollection();
        }
        public AdSlotCollection AdSlots { get; set; }
        public string Region { get; set; }
        public string Language { get; set; }
        public string AdUnitPrefix { get; set; }
        public string UnicornParams { get; set; }
        public string AdParams { get; set; }
        public string VideoAdParams { get; set; }
    }
    public class AdSlot
    {
        public AdSlot()
        {
            Parameters = new SlotParameterCollection();
        }
        public string SlotName { get; set; }
        public string AdUnitSuffix { get; set; }
        public bool RequiresRefresh { get; set; }
        public SlotParameterCollection Parameters { get; set; }
    }

    public class SlotParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SlotParameterCollection : Collection<SlotParameter>
    {
    }
}
