using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// One piece of narrative text, with its date, UV index and icon.
    /// </summary>
    public class NarrativeForecast : AbstractModel
    {
        /// <summary>
        /// Date of this narrative
        /// </summary>
        public DateTime? Date
        {
            get;
            set;
        }

        /// <summary>
        /// Uv Index of the narrative
        /// </summary>
        public int? UvIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Day part: NOTE - this is not the same as night or day part for the current conditions
        /// this is 30-minute fragment of text from a 30-hour day part
        /// </summary>
        public string Daypart
        {
            get;
            set;
        }


        /// <summary>
        /// The forecast narrative: returned to client as is
        /// </summary>
        public string NarrativeText
        {
            get;
            set;
        }

        /// <summary>
        /// Icon code associated with the narrative
        /// </summary>
        public int? IconCode
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Observable, so bound views update when narratives are added or removed.
    /// </summary>
    public class NarrativeForecastCollection : ObservableCollection<NarrativeForecast>
    {
        public NarrativeForecastCollection()
            : base()
        {
        }

        public NarrativeForecastCollection(IEnumerable<NarrativeForecast> narrative)
        {
            foreach (var n in narrative)
            {
                this.Add(n);
            }
        }
    }
}
