/*
 * Splits a day into Day, which is 0 and the default, and Night.
 */
namespace SELREFEN.Win7.Models.Weather
{
    public enum DayPart
    {
        Day,
        Night
    }
}
