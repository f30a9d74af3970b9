/*
 * Eleven video categories valued 0 to 10 in declaration order; National is first and so is the
 * default value.
 */
namespace SELREFEN.Win7.Models.Video
{
    public enum VideoType
    {
        National,
        Regional,
        Local,
        TopStory,
        News,
        PeterLik,
        EpicConditions,
        WeekendOutLook,
        WeekendPlanner,
        Forecast,
        OnTV
    }
}
