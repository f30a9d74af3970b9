/*
 * Three seasonal categories valued 0 to 2, with Beauty first and so the default.
 */
namespace SELREFEN.Win7.Models.Weather
{
    public enum SeasonalAllergy
    {
        Beauty,
        ColdFlu,
        Pollen
    }
}
