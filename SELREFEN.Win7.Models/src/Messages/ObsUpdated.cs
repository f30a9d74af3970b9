/*
 * Message with a location's current conditions and whether that location is in view.
 */
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Messages
{
    public class ObsUpdated : MessageBase
    {
        public Location.Location Location { get; set; }
        public bool IsViewingLocation { get; set; }
        public CurrentCondition Obs { get; set; }
    }
}
