/*
 * Message listing locations to add to and remove from alerts, plus the taskbar location. Both
 * lists start empty rather than null after construction.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class UpdateAlertLocations : MessageBase
    {
        public UpdateAlertLocations()
        {
            AddLocations = new Location.LocationCollection();
            RemoveLocations = new Location.LocationCollection();
        }
        public Location.LocationCollection AddLocations { get; set; }
        public Location.LocationCollection RemoveLocations { get; set; }
        public Location.Location TaskBarLocation { get; set; }

    }
}
