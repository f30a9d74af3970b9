using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Represents a past daily forecast
    /// </summary>
    public class PastDaily : AbstractModel, IUnitConverter
    {
        /// <summary>
        /// Starts in English units; SwitchScale relies on this to know the stored scale.
        /// </summary>
        public PastDaily()
        {
            WxClass = WeatherClass.Observation;
            CurrentUnit = UnitSystem.English;
        }
        public DateTime? Reported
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
        /// High Temperature
        /// </summary>
        public int? HighTemp
        {
            get;
            set;
        }

        /// <summary>
        /// Low Temperature
        /// </summary>
        public int? LowTemp
        {
            get;
            set;
        }

        /// <summary>
        /// Icon Code
        /// </summary>
        public int? IconCode
        {
            get;
            set;
        }

        /// <summary>
        /// Sunrise, Fmat HH:mm Only valid if reported is all
        /// </summary>
        public DateTime? Sunrise
        {
            get;
            set;
        }

        /// <summary>
        /// Sundown format: HH:mm only valid for observation data class
        /// </summary>
        public DateTime? SunSet
        {
            get;
            set;
        }

        /// <summary>
        /// Total Precipitation
        /// </summary>
        public double? Precip
        {
            get;
            set;
        }

        public UnitSystem CurrentUnit
        {
            get;
            set;
        }

        //On changing the unit we need to change the value as well
        public void SwitchScale(UnitSystem unit)
        {
            //If reported value matches there's nothing to do
            if (CurrentUnit == unit)
            {
                //Data is already in the given scale...
                return;
            }

            if (unit == UnitSystem.Metric)
            {
                this.HighTemp = FahrenheitToCelsius(HighTemp);
                this.LowTemp = FahrenheitToCelsius(LowTemp);
            }
            else
            {
                this.HighTemp = CelsiusToFahrenheit(HighTemp);
                this.LowTemp = CelsiusToFahrenheit(LowTemp);
            }

            // Recording the new unit after converting keeps a repeated call from converting twice.
            this.CurrentUnit = unit;
        }

        /// <summary>
        /// Returns formatted sunrise taking into account the unit
        /// </summary>
        public string FormattedSunrise
        {
            get
            {
                if (!Sunrise.HasValue)
                {
                    return "--";
                }

                // The unit system also picks the clock style, for example "18:45" for Metric or
                // "06:45 PM" for English.
                if (this.CurrentUnit == UnitSystem.Metric)
                {
                    return Sunrise.Value.ToString("HH:mm");
                }
                else
                {
                    return Sunrise.Value.ToString("hh:mm tt");
                }
            }
        }

        public string FormattedSunset
        {
            get
            {
                if (!SunSet.HasValue)
                {
                    return "--";
                }

                if (this.CurrentUnit == UnitSystem.Metric)
                {
                    return SunSet.Value.ToString("HH:mm");
                }
                else
                {
                    return SunSet.Value.ToString("hh:mm tt");
                }
            }
        }

        public string FormattedPrecip
        {
            get
            {
                if (!Precip.HasValue) return String.Empty;
                // The label is always "in", whatever CurrentUnit is.
                return String.Format("{0} in", Precip);

            }
        }
    }

    public class PastDailyCollection : ObservableCollection<PastDaily>, IUnitConverter
    {
        public PastDailyCollection()
            : base()
        {
        }

        public PastDailyCollection(IEnumerable<PastDaily> pd)
        {
            foreach (var d in pd)
            {
                this.Add(d);
            }
        }

        public UnitSystem CurrentUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Items skip the switch when already in the unit; the collection's own CurrentUnit is left
        /// unchanged.
        /// </summary>
        public void SwitchScale(UnitSystem unit)
        {
              foreach (var d in this)
            {
                d.SwitchScale(unit);
            }
        }
    }
}
