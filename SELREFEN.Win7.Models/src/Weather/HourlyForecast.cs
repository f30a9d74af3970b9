using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Represents a single hour object within the hourly forecase
    /// on both the interactive forecast and current cobditions
    /// </summary>
    public class HourlyForecast : AbstractModel, IUnitConverter
    {
        /// <summary>
        /// Starts in English units with Wind and UV created, so the formatted properties can read
        /// their members without null checks.
        /// </summary>
        public HourlyForecast()
        {
            this.Wind = new Wind();
            this.UV = new UVIndex();
            WxClass = WeatherClass.Observation;
            this.CurrentUnit = UnitSystem.English;
        }

        //Keep track of our key - used in building urls
        public string Key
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
        /// Forecast date
        /// </summary>
        public DateTime? Date
        {
            get;
            set;
        }

        /// <summary>
        /// Non-nullable, unlike Date; FormattedDate reads Date, not this value.
        /// </summary>
        public DateTime LocalTime
        {
            get;
            set;
        }

        /// <summary>
        /// Forecasted temperature for hour - null if UnavailableData
        /// </summary>
        public int? Temp
        {
            get;
            set;
        }

        /// <summary>
        /// Forecasted feelsLike for hour - null if UnavailableData
        /// </summary>
        public int? FeelsLike
        {
            get;
            set;
        }
        public string RepeaterDayPhrase
        {
            get;
            set;
        }

        /// <summary>
        /// Humidity for given hour null if unavailable
        /// </summary>
        public int? Humidity
        {
            get;
            set;
        }

        /// <summary>
        /// Wind
        /// </summary>
        public Wind Wind
        {
            get;
            set;
        }

        /// <summary>
        /// POP: ProbabilityOfPrecipitation for the forecast: value is real without the trailing %
        /// </summary>
        public int? POP
        {
            get;
            set;
        }

        public UVIndex UV
        {
            get;
            set;
        }

        public int? DewPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Expected snow precipitation rate - see UOM attribute to interpret value (cm or in)
        /// </summary>
        public double? SnowRate
        {
            get;
            set;
        }

        public int? IconCode
        {
            get;
            set;
        }
        public string Text
        {
            get;
            set;
        }

        public int? Severity
        {
            get;
            set;
        }

        public bool IsLocalSevereMode
        {
            get;
            set;
        }
        public double? PrecipRate
        {
            get;
            set;
        }

        public UnitSystem CurrentUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Convert the object values from given unit
        /// to the given unit
        /// </summary>
        /// <param name="unit"></param>
        public void SwitchScale(UnitSystem unit)
        {
            //If no change just return
            if (CurrentUnit == unit)
            {
                return;
            }

            //Convert to other value
            if (unit == UnitSystem.Metric)
            {
                Temp = FahrenheitToCelsius(Temp);
                FeelsLike = FahrenheitToCelsius(FeelsLike);
                DewPoint = FahrenheitToCelsius(DewPoint);

                //Convert to from miles to kilo meters
                if (Wind != null)
                {
                    Wind.Speed = MilesToKm(Wind.Speed);
                }
            }
            else
            {
                Temp = CelsiusToFahrenheit(Temp);
                FeelsLike = CelsiusToFahrenheit(FeelsLike);
                DewPoint = CelsiusToFahrenheit(DewPoint);

                //Convert from kilo meters to miles
                if (Wind != null)
                {
                    Wind.Speed = KmToMiles(Wind.Speed);
                }
            }

            // The unit is set last so the early return above only fires for data already
            // converted.
            this.CurrentUnit = unit;
        }

        /// <summary>
        /// Get the temperature and append the degree sign - null check
        /// </summary>
        public string FormattedTemp
        {
            get
            {
                if (!Temp.HasValue) return "N/A";
                return String.Format("{0}°", Temp);
            }
        }

        /// <summary>
        /// Get the feels like temperature and append the degree sign - null check
        /// </summary>
        public string FormattedFeelsLike
        {
            get
            {
                if (!FeelsLike.HasValue) return "N/A";
                return String.Format("{0}°", FeelsLike);
            }
        }

        /// <summary>
        /// Formatted humidity emits number % and "--" when null
        /// </summary>
        public string FormattedHumidity
        {
            get
            {
                if (!Humidity.HasValue) return "--";
                return String.Format("{0}%", Humidity);
            }
        }

        /// <summary>
        /// Formatted UV Index
        /// </summary>
        public string FormattedUVIndex
        {
            get
            {
                // UV must be non-null; the constructor creates it, but assigning null would make
                // this throw.
                if (!UV.Index.HasValue)
                    return "--";
                else
                    return String.Format("{0} - {1}", UV.Index, UV.Text);
            }
        }

        /// <summary>
        /// Formatted - emits "--" when null, takes into account the unit and emits the unit
        /// </summary>
        public string FormattedDewPoint
        {
            get
            {
                if (!DewPoint.HasValue) return "--";
                // The letter follows CurrentUnit, for example "54°F" or "12°C".
                var unit = CurrentUnit == UnitSystem.Metric ? "C" : "F";
                return String.Format("{0}°{1}", DewPoint, unit);
            }
        }

        /// <summary>
        /// POP: controls the suffix symbol on the hourly forecast surface
        /// </summary>
        public string FormattedPrecip
        {
            get
            {
                // A missing probability shows as "0%", not as an empty string or "--".
                if (!POP.HasValue) return "0%";
                return String.Format("{0}%", POP);
            }
        }

        /// <summary>
        /// Date formatted : 1 PM
        /// </summary>
        public string FormattedDate
        {
            get
            {
                if (!Date.HasValue)
                    return String.Empty;
                else
                return (CurrentUnit == UnitSystem.English) ?
                    Date.Value.ToString("h tt") :
                    Date.Value.ToString("HH");
            }
        }

        /// <summary>
        /// Formatted wind speed takes into account the unit and refs
        /// </summary>
        public string FormattedWindSpeed
        {
            get
            {
                if (!Wind.Speed.HasValue) return "";
                return (CurrentUnit == UnitSystem.English ? String.Format("{0} mph", Wind.Speed) : String.Format("{0} km", Wind.Speed));
            }
        }

        /// <summary>
        /// Do our scale and directions conlesce. Cases:
        /// Null wind direction and speed, Valid direction, valid speed + scale
        /// </summary>
        public string FormattedWind
        {
            get
            {
                // The unit follows CurrentUnit, as in FormattedWindSpeed.
                if (Wind.DirectionString == null && Wind.Speed == null)
                    return "--";
                else
                    if (Wind.DirectionString == null)
                        return (CurrentUnit == UnitSystem.English ? String.Format("{0} mph", Wind.Speed) : String.Format("{0} km", Wind.Speed));
                    else
                        if (!Wind.Speed.HasValue)
                            return Wind.DirectionString;
                        else
                            return (CurrentUnit == UnitSystem.English ? String.Format("{0} at {1} mph", Wind.DirectionString, Wind.Speed) : String.Format("{0} at {1} km", Wind.DirectionString, Wind.Speed));
            }
        }
    }
    
    /// <summary>
    /// A collection that encompasses at least a day of hourly forecast.
    /// </summary>
    public class HourlyForecastCollection : ObservableCollection<HourlyForecast>, IUnitConverter
    {
        /// <summary>
        /// Starts in English units; the chained constructor below sets the same default.
        /// </summary>
        public HourlyForecastCollection()
            : base()
        {
            this.CurrentUnit = UnitSystem.English;
        }

        public HourlyForecastCollection(IEnumerable<HourlyForecast> hrly) : this()
        {
            foreach (var h in hrly)
            {
                this.Add(h);
            }
        }

        public UnitSystem CurrentUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Change the Unit of this collection. No effect if already given unit
        /// </summary>
        /// <param name="unit"></param>
        public void SwitchScale(UnitSystem unit)
        {
            foreach (var h in this)
            {
                h.SwitchScale(unit);
            }
            this.CurrentUnit = unit;
        }
    }

    /// <summary>
    /// Represents a collection of 24-hr hourly forecasts by day
    /// </summary>
    public class HourlyForecastByDay : AbstractModel
    {
        public DateTime Date
        {
            get;
            set;
        }

        public HourlyForecastCollection HourlyForecastCollection
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Groups hourly forecasts by calendar day; the order comes from the input sequence.
    /// </summary>
    public class HourlyForecastByDayCollection : ObservableCollection<HourlyForecastByDay>
    {
        public HourlyForecastByDayCollection()
            : base()
        {
        }

        public HourlyForecastByDayCollection(IEnumerable<HourlyForecastByDay> dwhrly)
            : base()
        {
            foreach (var d in dwhrly)
            {
                Add(d);
            }
        }
    }
}
