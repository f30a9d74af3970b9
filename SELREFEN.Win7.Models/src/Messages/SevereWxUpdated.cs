/*
 * Message with a location's severe weather collection and whether that location is in view.
 */
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Messages
{
    public class SevereWxUpdated : MessageBase
    {
        public Location.Location Location { get; set; }
        public bool IsViewingLocation { get; set; }
        public SevereWeatherCollection SevereWx { get; set; }
    }
}
