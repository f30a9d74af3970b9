using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Flu activity report for one state, with a display date.
    /// </summary>
    public class FluActivity : AbstractModel
    {
        public WeatherClass WxClass
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the state. Denormalized on purpose.
        /// </summary>
        public string State
        {
            get;
            set;
        }

        public DateTime? DateAndTime
        {
            get;
            set;
        }

        public string FormattedDate
        {
            // A null date gives an empty string. Example output: "March 5, 2010".
            get { return DateAndTime.HasValue ? DateAndTime.Value.ToString("MMMM d, yyyy") : string.Empty; }
        }

        /// <summary>
        /// Description like: Widespread flu activity made during the preceding week
        /// </summary>
        public string Description
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Keeps the order of the input sequence and keeps duplicates.
    /// </summary>
    public class FluActivityCollection : Collection<FluActivity>
    {
        public FluActivityCollection()
            : base()
        {
        }

        public FluActivityCollection(IEnumerable<FluActivity> data)
        {
            foreach (var d in data) { Add(d); }
        }
    }
}
