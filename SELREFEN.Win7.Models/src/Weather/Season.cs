/*
 * Four seasons valued 0 to 3, with Winter first and so the default.
 */
namespace SELREFEN.Win7.Models.Weather
{
    public enum Season
    {
        Winter,
        Spring,
        Summer,
        Fall
    }
}
