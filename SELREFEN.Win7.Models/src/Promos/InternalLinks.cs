/*
 * Five link targets valued 0 to 4, with Hourly first and Map last.
 */
namespace SELREFEN.Win7.Models.Promos
{
    public enum InternalLinks
    {
        Hourly,
        Daily,
        Seasonal,
        Now,
        Map
    }
}
