/*
 * Holds a list of promos and the settings for showing them. The XmlInclude attributes let
 * XmlSerializer write and read the listed AbstractPromo subclasses when they sit inside the
 * base-typed Promos list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SELREFEN.Win7.Models.Promos
{
    [XmlInclude(typeof(ExternalLinkPromo))]
    [XmlInclude(typeof(InternalLinkPromo))]
    [XmlInclude(typeof(InternalLinks))]
    [XmlInclude(typeof(VideoRotatorPromo))]
    [XmlInclude(typeof(VideoPromo))]
    [XmlInclude(typeof(MapPromo))]
    public class ScheduledPromos
    {
        public ScheduledPromos()
        {
            // A new instance has an empty list, promos enabled and MaxDisplayCount at zero.
            Promos = new List<AbstractPromo>();
            EnablePromos = true;
        }

        public bool EnablePromos { get; set; }
        public BreakingNewsPromo BreakingNews { get; set; }
        public int MaxDisplayCount { get; set; }
        public List<AbstractPromo> Promos { get; set; }
    }
}
