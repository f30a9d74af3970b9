/*
 * Pairs an optional sun rise and set time and gathers such pairs in a plain collection. Either
 * time may be null, and nothing here checks their order.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Weather
{
    public class SunRiseSet
    {
        /// <summary>
        /// Date when the sun rises
        /// </summary>
        public DateTime? Rise
        {
            get;
            set;
        }

        /// <summary>
        /// Date when the sun sets
        /// </summary>
        public DateTime? Set
        {
            get;
            set;
        }
    }

    public class SunRiseSetCollection : Collection<SunRiseSet>
    {
        public SunRiseSetCollection()
            : base()
        {
        }

        public SunRiseSetCollection(IEnumerable<SunRiseSet> data)
        {
            // Copies the items in order with no duplicate check; a null sequence throws when it is
            // enumerated.
            foreach (var d in data) { Add(d); }
        }
    }
}
