/*
 * Holds the climate averages and records for one day, converts its temperatures in place between
 * English and Metric units, and formats them for display with placeholders for missing values.
 * CurrentUnit records which scale the stored temperatures are in, and SwitchScale uses it to
 * decide whether to convert. DailyClimoCollection passes a unit switch on to each of its items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Weather
{
    public class DailyClimo : AbstractModel, IUnitConverter
    {
        public DailyClimo()
        {
            // New instances assume English values. If data arrives in Metric, CurrentUnit must be
            // set to match before any SwitchScale call, or the values are converted the wrong way.
            WxClass = WeatherClass.Observation;
            CurrentUnit = UnitSystem.English;
        }

        public string Key { get; set; }
        public WeatherClass WxClass { get; set; }
        public DateTime? ValidDate { get; set; }
        public double? AvgPrecip { get; set; }
        public int? AvgTemp { get; set; }
        public int? AvgLoTemp { get; set; }
        public int? AvgHighTemp { get; set; }
        public int? RecordLoTemp { get; set; }
        public int? RecordLoYear { get; set; }
        public int? RecordHighTemp { get; set; }
        public int? RecordHighYear { get; set; }
        public UnitSystem CurrentUnit { get; set; }
        public void SwitchScale(UnitSystem unit)
        {
            // This guard stops repeated calls from converting twice: switching English data to
            // Metric twice converts it only once.
            if (CurrentUnit == unit) return;
                
            // Any unit other than Metric is treated as English. Only the five temperature fields
            // change; AvgPrecip and the record years keep their values.
            if (unit == UnitSystem.Metric)
            {
                this.AvgTemp = FahrenheitToCelsius(AvgTemp);
                this.AvgLoTemp = FahrenheitToCelsius(AvgLoTemp);
                this.AvgHighTemp = FahrenheitToCelsius(AvgHighTemp);
                this.RecordLoTemp = FahrenheitToCelsius(RecordLoTemp);
                this.RecordHighTemp = FahrenheitToCelsius(RecordHighTemp);
            }
            else
            {
                this.AvgTemp = CelsiusToFahrenheit(AvgTemp);
                this.AvgLoTemp = CelsiusToFahrenheit(AvgLoTemp);
                this.AvgHighTemp = CelsiusToFahrenheit(AvgHighTemp);
                this.RecordLoTemp = CelsiusToFahrenheit(RecordLoTemp);
                this.RecordHighTemp = CelsiusToFahrenheit(RecordHighTemp);
            }

            // Set only after all five conversions, so once the call returns CurrentUnit describes
            // the stored values.
            this.CurrentUnit = unit;
        }

        public string FormattedRecordHigh
        {
            get
            {
                // A missing record reads "N/A", while a missing average reads "--". A null year is
                // formatted as empty text, giving for example "98° ()".
                if (RecordHighTemp == null) return "N/A";
                return string.Format("{0}° ({1})", RecordHighTemp, RecordHighYear);
            }
        }

        public string FormattedAvgHigh
        {
            get
            {
                if (AvgHighTemp == null) return "--";
                return string.Format("{0}°", AvgHighTemp);
            }
        }

        public string FormattedRecordLow
        {
            get
            {
                if (RecordLoTemp == null) return "N/A";
                return string.Format("{0}° ({1})", RecordLoTemp, RecordLoYear);
            }
        }
        public string FormattedAvgLow
        {
            get
            {
                if (AvgLoTemp == null) return "--";
                return string.Format("{0}°", AvgLoTemp);
            }
        }

        public string FormattedAvgTemp
        {
            get
            {
                if (AvgTemp == null) return "--";
                return string.Format("{0}°", AvgTemp);
            }
        }

        public string FormattedAvgPrecip
        {
            get
            {
                if (AvgPrecip == null) return "--";
                // The "in" suffix is fixed text and does not follow CurrentUnit.
                return string.Format("{0} in", AvgPrecip);
            }
        }
    }

    public class DailyClimoCollection : ObservableCollection<DailyClimo>, IUnitConverter
    {
        public DailyClimoCollection()
        {
        }
        public DailyClimoCollection(IEnumerable<DailyClimo> dc)
        {
            foreach (var d in dc) this.Add(d);
        }

        /// <summary>
        /// SwitchScale does not update this value; each item's own CurrentUnit decides how that
        /// item is converted.
        /// </summary>
        public UnitSystem CurrentUnit { get; set; }
        /// <summary>
        /// Each item checks its own unit, so a collection that mixes English and Metric items ends
        /// up entirely in the target unit after one call.
        /// </summary>
        public void SwitchScale(UnitSystem unit)
        {
            foreach (DailyClimo dc in this)
            {
                dc.SwitchScale(unit);
            }
        }

        /// <summary>
        /// Adds the items in order, raising a separate CollectionChanged event for each one.
        /// </summary>
        public void AddRange(IEnumerable<DailyClimo> daily)
        {
            foreach (var d in daily) this.Add(d);
        }
    }
}
