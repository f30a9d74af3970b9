/*
 * Message carrying a location that was added.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class LocationAdded : MessageBase
    {
        public Location.Location NewLocation { get; set; }
    }
}
