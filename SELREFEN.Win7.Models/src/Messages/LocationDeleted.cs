/*
 * Message carrying a location that was deleted.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class LocationDeleted : MessageBase
    {
        public Location.Location Loc { get; set; }
    }
}
