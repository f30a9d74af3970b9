/*
 * Message asking for a forced upgrade, with whether it may be overridden.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class ShowForcedUpgrade : MessageBase
    {
        public bool AllowOverride { get; set; }
    }
}
