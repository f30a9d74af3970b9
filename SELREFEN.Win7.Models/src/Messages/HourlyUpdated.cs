/*
 * Message with a location's hourly forecasts, flat and grouped by day, plus whether it is in view.
 */
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Messages
{
    public class HourlyUpdated : MessageBase
    {
        public Location.Location Location { get; set; }
        public bool IsViewingLocation { get; set; }
        public HourlyForecastCollection Hourly { get; set; }
        public HourlyForecastByDayCollection HourlyByDay { get; set; }

    }
}
