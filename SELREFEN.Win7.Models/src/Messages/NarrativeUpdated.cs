/*
 * Message with a location's narrative forecasts and whether that location is in view.
 */
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Messages
{
    public class NarrativeUpdated : MessageBase
    {
        public Location.Location Location { get; set; }
        public bool IsViewingLocation { get; set; }

        public NarrativeForecastCollection Narratives { get; set; }

    }
}
