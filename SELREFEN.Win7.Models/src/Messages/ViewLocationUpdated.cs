/*
 * Message carrying the location now being viewed.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class ViewLocationUpdated : MessageBase
    {
        public Location.Location CurrentViewLocation { get; set; }
    }
}
