/*
 * Fourteen weather data classes valued 0 to 13 in declaration order; Observation is the default,
 * and inserting a member renumbers all later ones.
 */
namespace SELREFEN.Win7.Models.Weather
{
    public enum WeatherClass
    {
        Observation,
        Forecast,    
        HourlyForecast,
        Alert,
        NationalFcstSummary,
        TropicalSummary,
        StormWatchSummary,
        Location,
        HiRadForecast,
        Daily,
        Current,
        Standard,
        Photo,
        FluActivity
    }
}
