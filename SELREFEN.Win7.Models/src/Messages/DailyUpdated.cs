/*
 * Message with a location's daily forecast, climate, sunrise/sunset and moon phase collections,
 * plus whether that location is in view.
 */
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Messages
{
    public class DailyUpdated : MessageBase
    {
        public Location.Location Location { get; set; }
        public bool IsViewingLocation { get; set; }
        public DailyForecastCollection Daily { get; set; }
        public DailyClimoCollection Climo { get; set; }
        public SunRiseSetCollection SunRiseSet { get; set; }
        public MoonPhaseCollection Moon { get; set; }

    }
}
