using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Moon rise, set, phase icon and phrase for one day.
    /// </summary>
    public class MoonPhase : AbstractModel
    {
        /// <summary>
        /// Date when the moon rises
        /// </summary>
        public DateTime? Rise
        {
            get;
            set;
        }

        /// <summary>
        /// Date when the moon sets
        /// </summary>
        public DateTime? Set
        {
            get;
            set;
        }

        /// <summary>
        /// Icon code 24, 25, 26
        /// </summary>
        public int? IconCode
        {
            get;
            set;
        }

        /// <summary>
        /// Such as Full Moon
        /// </summary>
        public string Phrase
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Keeps the input order and duplicates.
    /// </summary>
    public class MoonPhaseCollection : Collection<MoonPhase>
    {
        public MoonPhaseCollection()
            : base()
        {
        }

        public MoonPhaseCollection(IEnumerable<MoonPhase> data)
        {
            foreach (var d in data) { Add(d); }
        }
    }
}
