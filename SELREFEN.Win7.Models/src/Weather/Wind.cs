using System;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Direction and Speed Pair
    /// </summary>
    public class Wind : AbstractModel
    {
        /// <summary>
        /// Speed - numeric value in miles or kilometers
        /// </summary>
        public int? Speed
        {
            get;
            set;
        }

        /// <summary>
        /// Gust - null when no gust
        /// </summary>
        public int? Gust
        {
            get;
            set;
        }

        /// <summary>
        /// Direction code from 1-8 (2-360)
        /// </summary>
        public string DirectionCode
        {
            get;
            set;
        }

        /// <summary>
        /// Direction string
        /// </summary>
        public string DirectionString
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the wind direction angke as a double
        /// </summary>
        public double WindDirectionAngle 
        {
            get
            {
                // A missing direction code reads as angle 0; a code that is not numeric throws a
                // FormatException.
                if (String.IsNullOrEmpty(DirectionCode)) return 0;
                return Convert.ToDouble(DirectionCode);
            }
        }
    }
}
