/*
 * Theme choices valued 0 to 13 in declaration order, so Default, being first, is also the value of
 * an unset ThemeType.
 */
namespace SELREFEN.Win7.Models.Backgrounds
{
    public enum ThemeType
    {
        Default,
        BizTravel,
        Cats,
        Christmas,
        Dogs,
        Driving,
        Fitness,
        Halloween,
        Hanukkah,
        Ski,
        ThanksGiving,
        Weather,
        Classic,
        AbstractSmoke
    }
}
