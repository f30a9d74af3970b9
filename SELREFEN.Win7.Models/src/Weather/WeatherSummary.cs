using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// A national, storm watch or tropical summary; it is never local severe.
    /// </summary>
    public class WeatherSummary : SevereBase
    {
        public WeatherSummary()
        {
            WxClass = WeatherClass.Observation;
            // Both sources start as empty collections so FormatStory can enumerate them without
            // null checks.
            this.RegionalStories = new Collection<FcstRegion>();
            this.Paras = new Collection<string>();
        }

        /// <summary>
        /// Used to keep track of our weather data type
        /// </summary>
        public WeatherClass WxClass
        {
            get;
            set;
        }

        /// <summary>
        /// Headline explains some key point (usually severe weather)
        /// </summary>
        public string Headline
        {
            get;
            set;
        }

        /// <summary>
        /// Denormalized synopsis from the first region object
        /// </summary>
        public string Synopsis
        {
            get;
            set;
        }

        /// <summary>
        /// Date the forecast released on
        /// </summary>
        public DateTime? Date
        {
            get;
            set;
        }

        /// <summary>
        /// According to client's TZ time the forecast was released
        /// </summary>
        public DateTime? Time
        {
            get;
            set;
        }

        /// <summary>
        /// Group of regions
        /// </summary>
        public IEnumerable<FcstRegion> RegionalStories
        {
            get;
            set;
        }

        /// <summary>
        /// An xml can have &lt;Para&gt; or &lt;Paras&gt;&lt;Para&gt; elements ... 
        /// </summary>
        public IEnumerable<string> Paras
        {
            get;
            set;
        }

        /// <summary>
        /// Url of image associated with this summary:
        /// We are unlikely to handle image serving from our service
        /// </summary>
        public string ImageUrl
        {
            get;
            set;
        }

        /// <summary>
        /// See base info
        /// </summary>
        public override string BaseDescription
        {
            //Used this as denormalized descriptor for distinct weather summaries
            get { return FormattedWxClass; }
        }

        /// <summary>
        /// See base info: This class's information is not part of local severity mode
        /// </summary>
        public override bool IsLocalSevere
        {
            get
            {
                //None of the summary is part of local severe
                return false;
            }
        }

        /// <summary>
        /// Summary is attached to class - return accordingly
        /// </summary>
        public string FormattedWxClass
        {
            get
            {
                switch (WxClass)
                {
                    case WeatherClass.NationalFcstSummary:
                        return "National Forecast Summary";
                    case WeatherClass.StormWatchSummary:
                        return "Storm Watch";
                    case WeatherClass.TropicalSummary:
                        return "Tropical Summary";
                    default:
                        // Any class other than the three summaries gives an empty label.
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Formatted date
        /// </summary>
        public string FormattedDate
        {
            get
            {
                if (Date.HasValue) return Date.GetValueOrDefault().ToString("MM/dd/yyyy");
                return String.Empty;
            }
        }

        /// <summary>
        /// Formated Time
        /// </summary>
        public string FormattedTime
        {
            get
            {
                if (Time.HasValue) return Time.GetValueOrDefault().ToString("hh:mm:ss tt");
                return String.Empty;
            }
        }

        /// <summary>
        /// Used to present a readable summary
        /// </summary>
        public string FormattedStory
        {
            get
            {
                return FormatStory();
            }
        }


        /// <summary>
        /// Regional stories win when present: each region name, its paragraphs on separate lines,
        /// then a blank line. Otherwise the flat paragraphs are joined with no separator.
        /// </summary>
        private string FormatStory()
        {
            var buff = new StringBuilder();

            if (RegionalStories.Count() > 0)
            {
                foreach (var s in RegionalStories)
                {
                    buff.AppendLine(s.Name);
                    // Each region's Paras must be non-null, or enumerating it throws.
                    foreach (var p in s.Paras)
                    { buff.AppendLine(p); }
                    buff.AppendLine();
                }
            }
            else
            {
                foreach (var p in Paras)
                { buff.Append(p); }
            }

            return buff.ToString();
        }

        public override bool Equals(object obj)
        {
            WeatherSummary item = obj as WeatherSummary;

            if (item == null)
            {
                return false;
            }

            // Only the class is compared, so two summaries of the same class are equal whatever
            // their text.
            return (item.WxClass.ToString() == this.WxClass.ToString());
        }

        public override int GetHashCode()
        {
            return this.WxClass.GetHashCode();
        }

        /// <summary>
        /// Represents an embedded object within the summary. 
        /// </summary>
        public class FcstRegion : AbstractModel
        {
            /// <summary>
            /// The name of the region
            /// </summary>
            public string Name
            {
                get;
                set;
            }

            /// <summary>
            /// The paragraph text: can be recursive:
            /// </summary>
            public IEnumerable<string> Paras
            {
                get;
                set;
            }
        }
    }

    public class WeatherSummaryCollection : Collection<WeatherSummary>
    {
        public WeatherSummaryCollection() : base() 
        { 
        }
    }
}
