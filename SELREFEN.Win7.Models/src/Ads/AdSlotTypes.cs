/*
 * Names ten ad slots, valued 0 to 9 in declaration order, with Video first and so the default.
 */
namespace SELREFEN.Win7.Models.Ads
{
    public enum AdSlotTypes
    {
        Video,
        TodayDT300,
        TodayBB,
        TodayBackground,
        Hourly,
        FiveDay,
        Maps,
        ColdandFlu,
        Allergy,
        Beauty
    }
}
