/*
 * Holds beacon entries as string key/value pairs; the dictionary starts empty rather than null.
 */
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Metrics
{
    public class MetricsConfig
    {
        public MetricsConfig()
        {
            Beacons = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Beacons { get; set; }
    }
}
