namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Twenty-one weather index kinds valued 0 to 20 in declaration order, so AchesPains is the
    /// default; HourlyGolf and HourlyMosquito are separate members from Golf and Mosquito.
    /// </summary>
    public enum WxIndexType
    {
        AchesPains,
        Breathing,
        Watering,
        Pet,
        Static,
        Ski,
        Hvac,
        Frost,
        HourlySightSeeing,
        Dryskin,
        TreePollen,
        GrassPollen,
        WeedPollen,
        HourlyMosquito,
        Mosquito,
        Frizz,
        Torcon,
        PowerDist,
        WeatherSentiment,
        HourlyGolf,
        Golf
    }
}
