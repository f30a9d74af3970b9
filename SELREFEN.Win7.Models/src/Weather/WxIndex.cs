using System;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// One weather index reading with its time, validity in minutes, type and value.
    /// </summary>
    public class WxIndex
    {
        /// <summary>
        /// DateTime of the type
        /// </summary>
        public DateTime? DateAndTime
        {
            get;
            set;
        }

        /// <summary>
        /// Duration in minutes the index and value are valid for
        /// </summary>
        public int? Duration
        {
            get;
            set;
        }

        /// <summary>
        /// Type - specified by the dayOrNight attribute 
        /// </summary>
        public WxIndexType IndexType
        {
            get;
            set;
        }

        /// <summary>
        /// Parsed value
        /// </summary>
        public int? Value
        {
            get;
            set;
        }

        /// <summary>
        /// indexDescription value - only valid for Humidex and Windchill indexes
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        public DayPart DayPart
        {
            get;
            set;
        }
    }

}
