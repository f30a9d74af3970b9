/*
 * Tracks, for each saved location, whether alerts are active and when the last precipitation and
 * severe alerts were recorded, along with a collection that removes a location's entry by key.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELREFEN.Win7.Models.Settings
{
    public class AlertLocation  : AbstractModel
    {
        public AlertLocation()
        {
            // Both timestamps start one day before construction time rather than at
            // DateTime.MinValue.
            LastPrecipAlert = DateTime.Now.AddDays(-1);
            LastSevereAlert = DateTime.Now.AddDays(-1);
            IsActiveAlert = true;
        }

        public Location.Location Location { get; set; }
        public DateTime LastSevereAlert { get; set; }
        public DateTime LastPrecipAlert { get; set; }
        public bool IsActiveAlert { get; set; }
    }

    public class AlertLocationCollection : Collection<AlertLocation>
    {
        /// <summary>
        /// Purge notification items for the given location
        /// </summary>
        public void PurgeNotificationItems(Location.Location loc)
        {
            // Matches on Location.Key and removes only the first match, so duplicates stay; a null
            // loc, or a null Location on an item checked before a match, throws.
            AlertLocation al = this.FirstOrDefault(o=>o.Location.Key == loc.Key);
            if (al == null) return;
            this.Remove(al);
        }
    }
}
