/*
 * Lists the usage-tracking events the app can report, covering launch and exit, window state,
 * video, weather views, health topics, settings, themes and map layers.
 */
namespace SELREFEN.Win7.Models.Metrics
{
    /// <summary>
    /// Usage-tracking event kinds; values are implicit, so inserting a member shifts every later
    /// value.
    /// </summary>
    public enum BeaconType
    {
        /// <summary>
        /// AppLaunch is zero, so an unset BeaconType field reads as AppLaunch, not as a no-event
        /// value.
        /// </summary>
        AppLaunch,
        FirstTimeLaunch,
        LaunchAfterUpgrade,
        AppMinimize,
        AppMaximize,
        VideoStart,
        VideoEnd,
        WeatherNow,
        WeatherHourly,
        WeatherFiveDay,
        DailyDetails,
        IMap,
        VideoNews,
        VideoForecasts,
        VideoOnTV,
        ColdFlu,
        Beauty,
        Pollen,
        ForcedUpdateComplete,
        ForcedUpdateDisplay,
        UnitsConversion,
        SelectedTheme,
        AutoStartApp,
        StartMinimized,
        Help,
        Feedback,
        FluPreventLink,
        BeautyAdviceLink,
        PollenDateChange,
        CurrCondMoreFavorite,
        EulaAgree,
        MapLayer,
        /// <summary>
        /// ApplicationExit, the last member, has value 32.
        /// </summary>
        ApplicationExit
    }
}
