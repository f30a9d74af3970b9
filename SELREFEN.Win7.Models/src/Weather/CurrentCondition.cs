/*
 * Holds one weather observation for display. New instances start in English units, and SwitchScale
 * converts the numeric fields in place with the unit helpers. The Formatted properties turn the
 * current values into display text. Each of them reads CurrentUnit to choose its unit sign, and
 * each picks its own placeholder for a missing value: "N/A", "--", an empty string or null.
 * CurrentUnit must describe the units the values were loaded in before SwitchScale is called,
 * because SwitchScale trusts it and never inspects the values.
 */
using System;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Current observation. Values are converted in place between English and metric units, and
    /// CurrentUnit records which units they are in.
    /// </summary>
    public class CurrentCondition : AbstractModel, IUnitConverter
    {
        /// <summary>
        /// Wind and UV start as new objects so the wind and UV Formatted properties can read their
        /// members on a fresh instance. SunRiseSet and RainPhrase are left unset.
        /// </summary>
        public CurrentCondition()
        {
            Wind = new Wind();
            UV = new UVIndex();
            WxClass = WeatherClass.Observation;
            CurrentUnit = UnitSystem.English;
        }

        public string Key { get; set; }
        public WeatherClass WxClass { get; set; }
        public double? Visibility { get; set; }
        public DateTime? Reported { get; set; }
        public Rain RainPhrase { get; set; }
        public int? IconCode { get; set; }
        public int? Temp { get; set; }
        public DateTime LocalTime { get; set; }
        public int? DewPoint { get; set; }
        public double? Pressure { get; set; }
        public int? FeelsLike { get; set; }
        public int? Humidity { get; set; }
        public Wind Wind { get;  set; }
        public int? Tend { get; set; }
        public UVIndex UV { get; set; }
        public string ObsName { get; set; }
        public string Text { get; set; }
        public SunRiseSet SunRiseSet { get; set; }
        public string Phrase { get; set; }
        public double? SnowFall { get; set; }
        /// <summary>
        /// The Formatted properties and SwitchScale read this. Setting it directly relabels the
        /// values without converting them.
        /// </summary>
        public UnitSystem CurrentUnit { get; set; }
        /// <summary>
        /// Converts temperatures, visibility, pressure, wind speed and gust in place. A call with
        /// the current unit does nothing, so repeated calls do not convert twice.
        /// </summary>
        public void SwitchScale(UnitSystem unit)
        {
            if (CurrentUnit == unit) return;
                
            // Any unit other than Metric takes the else branch, which treats the stored values as
            // metric and converts them to English.
            if (unit == UnitSystem.Metric)
            {
                this.Temp = this.FahrenheitToCelsius(this.Temp);
                this.FeelsLike = this.FahrenheitToCelsius(this.FeelsLike);
                this.DewPoint = this.FahrenheitToCelsius(this.DewPoint);
                // Visibility is rounded to a whole number before conversion, so any fraction is
                // lost. For example, 7.8 is converted as 8. A missing visibility stays null.
                if (this.Visibility.HasValue)
                {
                    this.Visibility = Convert.ToDouble(this.MilesToKm(Convert.ToInt32(this.Visibility)));
                }
                // The conversion runs even when Pressure is null, and rounding happens only once a
                // value is present.
                this.Pressure = InToMb(Pressure);
                if (Pressure != null)
                {
                    // Pressure is rounded to two decimals after conversion.
                    this.Pressure = Math.Round(Convert.ToDouble(Pressure), 2);
                }
                // Gust is converted along with Speed, so FormattedWindGust and FormattedWind show
                // the same unit system.
                if (this.Wind != null)
                {
                    this.Wind.Speed = this.MilesToKm(Wind.Speed);
                    this.Wind.Gust = this.MilesToKm(Wind.Gust);
                }
            }
            else
            {
                this.Temp = this.CelsiusToFahrenheit(this.Temp);
                this.FeelsLike = this.CelsiusToFahrenheit(this.FeelsLike);
                this.DewPoint = this.CelsiusToFahrenheit(this.DewPoint);
                if (this.Visibility.HasValue)
                {
                    // Convert.ToInt32 rounds a midpoint to the even neighbour, so 2.5 is converted
                    // as 2 and 3.5 as 4.
                    this.Visibility = Convert.ToDouble(this.KmToMiles(Convert.ToInt32(this.Visibility)));
                }
                this.Pressure = MbToIn(this.Pressure);
                if (this.Pressure != null)
                {
                    this.Pressure = Math.Round(Convert.ToDouble(this.Pressure), 2);
                }
                if (this.Wind != null)
                {
                    this.Wind.Speed = this.KmToMiles(Wind.Speed);
                    this.Wind.Gust = this.KmToMiles(Wind.Gust);
                }
            }

            // CurrentUnit is updated only after every value is converted, and the Formatted
            // properties read it to choose the unit signs.
            this.CurrentUnit = unit;
        }

        public string FormattedTemp
        {
            get
            {
                // Temperature and feels-like use "N/A" when missing, while humidity, UV, dew point
                // and visibility use "--".
                if (!Temp.HasValue) return "N/A";

                string unitSign = CurrentUnit == UnitSystem.Metric ? "C" : "F";
                // For example, Temp 72 in English units gives "72°F".
                return string.Format("{0}°{1}", Temp, unitSign);
            }
        }

        public string FormattedFeelsLike
        {
            get
            {
                if (!FeelsLike.HasValue) return "N/A";

                string unitSign = CurrentUnit == UnitSystem.Metric ? "C" : "F";
                return string.Format("{0}°{1}", FeelsLike, unitSign);
            }
        }

        public string FormattedHumidity
        {
            get
            {
                if (!Humidity.HasValue) return "--";
                return string.Format("{0}%", Humidity);
            }
        }

        public string FormattedUVIndex
        {
            get
            {
                // UV must be set. A null UV.Text formats as empty, so index 5 with no text gives
                // "5 - ", and with text "Moderate" gives "5 - Moderate".
                if (!UV.Index.HasValue) return "--";
                return string.Format("{0} - {1}", UV.Index, UV.Text);
            }
        }

        public string FormattedDewPoint
        {
            get
            {
                if (!DewPoint.HasValue) return "--";

                string unitSign = CurrentUnit == UnitSystem.Metric ? "C" : "F";
                return string.Format("{0}°{1}", DewPoint, unitSign);
            }
        }

        public string FormattedVisibility
        {
            get
            {
                if (!Visibility.HasValue) return "--";
                string unitSign = CurrentUnit == UnitSystem.Metric ? "km" : "mi";
                // Shows the stored double as is, so a visibility of 8 in English units gives "8
                // mi".
                return string.Format("{0} {1}", Visibility, unitSign);
            }
        }

        public string FormattedWindDir
        {
            get 
            {
                // A null DirectionString formats as an empty string, giving "Wind ".
                return string.Format("Wind {0}", Wind.DirectionString);
            }
        }

        public string FormattedWindSpeed
        {
            get
            {
                // Unlike FormattedWind, this has no "--" case, so a missing speed yields " mph" or
                // " kmph".
                switch (CurrentUnit)
                {
                    case UnitSystem.English: return string.Format("{0} mph", Wind.Speed);
                    default: return string.Format("{0} kmph", Wind.Speed);
                }
            }
        }

        public string FormattedWindGust
        {
            get
            {
                // Text appears only for a gust above zero. Otherwise this returns null, not "--".
                if (Wind.Gust > 0 && Wind.Gust.HasValue)
                {
                    // For example, a gust of 25 in English units gives "gusting to 25 mph".
                    return string.Format("gusting to {0} {1}", Wind.Gust, (CurrentUnit == UnitSystem.English) ? "mph" : "km");
                }
                return null;
            }
        }
        public string FormattedWind
        {
            get
            {
                // Shows "--" only when both the direction and the speed are missing.
                if (Wind.DirectionString == null && !Wind.Speed.HasValue) return "--";
                // Direction is missing but speed is present, so only the speed shows, for example
                // "10 mph".
                if (Wind.DirectionString == null)
                {
                    switch (CurrentUnit)
                    {
                        case UnitSystem.English: return string.Format("{0} mph", Wind.Speed);
                        default: return string.Format("{0} kmph", Wind.Speed);
                    }
                }
                // Speed is missing, so only the direction text shows.
                if (!Wind.Speed.HasValue) return Wind.DirectionString;

                switch(CurrentUnit)
                {
                    // With both present, English units give, for example, "NW at 10 mph".
                    case UnitSystem.English: return string.Format("{0} at {1} mph", Wind.DirectionString, Wind.Speed);
                    default: return string.Format("{0} at {1} kmph", Wind.DirectionString, Wind.Speed);
                }
                
                
            }
        }

        public string FormattedReportedOn
        {
            get
            {
                // A missing report time gives an empty string rather than a placeholder.
                if (!Reported.HasValue) return string.Empty;

                switch (CurrentUnit)
                {
                    // English units use a 12-hour clock with AM/PM, metric units a 24-hour clock.
                    case UnitSystem.English: return Reported.Value.ToString("hh:mm tt");
                    // For a report at 14:05, English units give "02:05 PM", using the current
                    // culture's AM/PM designator, and metric units give "14:05".
                    default: return Reported.Value.ToString("HH:mm");
                }
            }
        }
    }

    /// <summary>
    /// Adds no members. As an ObservableCollection it raises change notifications when items are
    /// added or removed.
    /// </summary>
    public class CurrentConditionCollection : ObservableCollection<CurrentCondition>
    {
    }
}
