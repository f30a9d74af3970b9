/*
 * Location kinds counting up from City = 1 to Unknown = 22; no member is 0, so an unset
 * LocationType holds a value that matches no name.
 */
namespace SELREFEN.Win7.Models.Location
{
    public enum LocationType
    {
        City = 1,
        Observations,
        DiCast,
        PostalCode,
        Golf,
        Climate,
        Pollen,
        Flu,
        Airport,
        EPA,
        SkiResort,
        Tide,
        Recreation,
        FAA,
        PollenForecast,
        Intersection,
        School,
        ShoppingCenter,
        Outdoor,
        EventVenue,
        Hydrography,
        Unknown
    }
}
