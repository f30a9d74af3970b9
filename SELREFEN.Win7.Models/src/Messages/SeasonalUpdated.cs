/*
 * Message carrying the location whose seasonal data was updated.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class SeasonalUpdated : MessageBase
    {
        public Location.Location Loc { get; set; }
    }
}
