/*
 * Lists the map layer kinds that MapImage.Type holds, current and Future ones alike. None comes
 * first, so it is the value an unset field holds.
 */
namespace SELREFEN.Win7.Models.Maps
{
    public enum MapLayerType
    {
        None,
        Clouds,
        Dewpoint,
        Eurorad,
        FeelsLike,
        Radar,
        Rain,
        Sat,
        SatRad,
        Snow,
        Temp,
        Traffic,
        UV,
        WindSpeed,
        FutureRadar,
        FutureTemp,
        FutureClouds,
        FutureDewpoint,
        FutureFeelsLike,
        FutureRain,
        FutureSatRad,
        FutureSnow,
        FutureUV,
        FutureWindSpeed,
        FutureSat
    }
}
