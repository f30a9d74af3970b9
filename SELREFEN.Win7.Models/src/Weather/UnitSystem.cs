/*
 * Measurement systems where English is 0 and so the default, and Metric is 1.
 */
namespace SELREFEN.Win7.Models.Weather
{
    public enum UnitSystem
    {
        English,
        Metric
    }
}
