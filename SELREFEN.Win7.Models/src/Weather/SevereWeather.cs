/*
 * A severe-weather alert record: area and issuing office, phenomena code, severity, message text
 * and begin and end times. Its description is the base description, and it always counts as local
 * severe. FormattedText rewrites the raw message into readable paragraphs. Equals and GetHashCode
 * replace the base rule with one built on WxClass and Description, which SevereBaseCollection uses
 * when it drops duplicates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Weather
{
    public class SevereWeather : SevereBase
    {
        public SevereWeather()
        {
            WxClass = WeatherClass.Observation;
        }

        public string AreaId
        {
            get;
            set;
        }

        public string IssueOffice
        {
            get;
            set;
        }

        public string EventTrackNo
        {
            get;
            set;
        }

        public string PhenomenaCode
        {
            get;
            set;
        }

        public string Significance
        {
            get;
            set;
        }

        //Used to keep track of our weather data type
        public WeatherClass WxClass
        {
            get;
            set;
        }

        /// <summary>
        /// PhenomenaDescription	
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        public int? TextId
        {
            get;
            set;
        }

        public string AreaName
        {
            get;
            set;
        }

        /// <summary>
        /// 1-most severe, 2- serious, 3- A message of certain phenomena
        /// </summary>
        public int? Severity
        {
            get;
            set;
        }


        /// <summary>
        /// Message or story
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        // for Last 24 we don't have area ids... AreaId will be the same as zip
        public DateTime? BeginTime
        {
            get;
            set;
        }

        public DateTime? EndTime
        {
            get;
            set;
        }

        /// <summary>
        /// Base-class code reads Description through this property.
        /// </summary>
        public override string BaseDescription
        {
            get
            {
                return this.Description;
            }
        }

        /// <summary>
        /// Because this is always true, HasLocalSevere on a SevereBaseCollection is true whenever
        /// it holds at least one alert.
        /// </summary>
        public override bool IsLocalSevere
        {
            get
            {
                //All severe alerts are part of local severe Mode
                return true;
            }
        }

        public string FormattedText
        {
            get
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    // Order matters: "...  " must be replaced before "... ", or the shorter
                    // pattern would eat the first three dots and leave a stray space. Example:
                    // "HEAT...  * HOT" becomes "HEAT : * HOT" and then "HEAT : HOT".
                    string formattedtext = Text.Replace("...  ", " : ").Replace("* ", "").Replace("... ", ", ").Replace(" ... ", "").Replace("&&", "").TrimStart(new char[] { ',' });
                    // The two-space patterns go before ": ", so ":  " becomes a period. The " : "
                    // made earlier then turns into " ;" plus a blank line, so "HEAT : HOT" ends as
                    // "HEAT ;", a blank line, then "HOT".
                    return formattedtext.TrimStart(new char[] { ' ' }).Replace(".  ", "." + Environment.NewLine + Environment.NewLine).Replace(":  ", "." + Environment.NewLine + Environment.NewLine).Replace(": ", ";" + Environment.NewLine + Environment.NewLine);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override bool Equals(object obj)
        {
            SevereWeather item = obj as SevereWeather;

            if (item == null)
            {
                return false;
            }

            // Equal when WxClass and Description match, which also drive the hash; TextId plays no
            // part.
            return (item.WxClass.ToString() == this.WxClass.ToString() && item.Description == this.Description);
        }

        public override int GetHashCode()
        {
            // A null Description adds 0, so the hash then depends on WxClass alone.
            return WxClass.GetHashCode() ^ (Description == null ? 0 : Description.GetHashCode());
        }
    }

    /// <summary>
    /// Collection of severe weather
    /// </summary>
    public class SevereWeatherCollection : ObservableCollection<SevereWeather>
    {
        public SevereWeatherCollection()
            : base()
        {
        }

        public SevereWeatherCollection(IEnumerable<SevereWeather> swb)
        {
            foreach (var s in swb)
            {
                // Adds every item in order, with no duplicate check.
                this.Add(s);
            }
        }
    }
}
