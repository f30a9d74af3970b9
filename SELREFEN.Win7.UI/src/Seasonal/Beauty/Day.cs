using System;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    /// <summary>
    /// Dayviewtype can be determined by this class
    /// </summary>
    public class Day
    {
        #region Properties

        /// <summary>
        /// Gets or sets DateTime of a particular day
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Gets or sets display text of the day
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// Gets or sets daypart
        /// </summary>
        public DayPart DayPart { get; set; }

        #endregion Properties
    }
}
