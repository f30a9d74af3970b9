using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Represents a 3-day forecast for a location. 
    /// Namely used for displaying the data on BOTH the interactive and current conditions surfaces
    /// </summary>
    public class DailyForecast : AbstractModel, IUnitConverter
    {
        /// <summary>
        /// Starts in English units with both day parts created, so a new instance can be switched
        /// to Metric without null checks on NightWx or DayWx.
        /// </summary>
        public DailyForecast()
        {
            NightWx = new DailyForecast.DayPart();
            DayWx = new DailyForecast.DayPart();
            WxClass = WeatherClass.Observation;
            this.CurrentUnit = UnitSystem.English;
            // Day parts keep their own unit because their wind strings pick "mph" or "km" from it;
            // it must match the parent's.
            NightWx.CurrentUnit = CurrentUnit;
            DayWx.CurrentUnit = CurrentUnit;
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

        //5-day-only - Date the forecast is valid on
        public DateTime? ValidDate
        {
            get;
            set;
        }

        //5-day-only - Max Temp
        public int? MaxTemp
        {
            get;
            set;
        }

        //5-day-only - Min Temp
        public int? MinTemp
        {
            get;
            set;
        }

        //The Night forecast - NOT the complete night forecast
        //Excludes any hours between... we are using the Clipped as the proper display object on the CC surface
        public DayPart NightWx
        {
            get;
            set;
        }

        //The Day forecast - NOT the complete day forecast
        //Excludes any hours between... we are using the Clipped as the proper display object on the CC surface
        public DayPart DayWx
        {
            get;
            set;
        }

        /// <summary>
        /// Narrative or Summary is a combo of the DayWx and NightWx precipitation, wind and icon code and phrases respectively
        /// </summary>
        public DayPart MergedWx
        {
            get;
            set;
        }

        public bool IsLocalSevereMode { get; set; }

        public UnitSystem CurrentUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Since the class has members that is affected by display unit
        /// we need to be able to change the values of the float members (temp, speeds)
        /// </summary>
        /// <param name="unit"></param>
        public void SwitchScale(UnitSystem unit)
        {
            if (this.CurrentUnit == unit)
            {
                //Data is already in the given scale...
                return;
            }

            // Any unit other than Metric takes the English branch, which treats the stored values
            // as Celsius and km.
            if (unit == UnitSystem.Metric)
            {
                //Convert the current Fahrenheits to Celsius
                MaxTemp = FahrenheitToCelsius(MaxTemp);
                MinTemp = FahrenheitToCelsius(MinTemp);

                //Set the unit and convert wind spead to km or whatever else
                if (NightWx != null)
                {
                    NightWx.CurrentUnit = UnitSystem.Metric;
                    // Wind must be non-null here; the constructor creates it, but a replaced
                    // DayPart with a null Wind would throw.
                    NightWx.Wind.Speed = MilesToKm(NightWx.Wind.Speed);
                }

                if (DayWx != null)
                {
                    DayWx.CurrentUnit = UnitSystem.Metric;
                    DayWx.Wind.Speed = MilesToKm(DayWx.Wind.Speed);
                }

                if (MergedWx != null)
                {
                    MergedWx.CurrentUnit = UnitSystem.Metric;
                    MergedWx.Wind.Speed = MilesToKm(MergedWx.Wind.Speed);
                }
            }
            else
            {
                //Convert the current Celsius to Fahrenheit
                MaxTemp = CelsiusToFahrenheit(MaxTemp);
                MinTemp = CelsiusToFahrenheit(MinTemp);

                //Set the unit and convert wind spead to miles
                if (NightWx != null)
                {
                    NightWx.CurrentUnit = UnitSystem.English;
                    NightWx.Wind.Speed = KmToMiles(NightWx.Wind.Speed);
                }

                if (DayWx != null)
                {
                    DayWx.CurrentUnit = UnitSystem.English;
                    DayWx.Wind.Speed = KmToMiles(DayWx.Wind.Speed);
                }

                if (MergedWx != null)
                {
                    MergedWx.CurrentUnit = UnitSystem.English;
                    MergedWx.Wind.Speed = KmToMiles(MergedWx.Wind.Speed);
                }
            }

            // The unit is recorded only after every value is converted; the early return above
            // relies on it.
            this.CurrentUnit = unit;
        }

        /// <summary>
        /// Formatted string of the max temperature. Handles null temp.
        /// </summary>
        public string FormattedMaxTemp
        {
            get
            {
                // A null temperature shows "N/A" instead of an empty degree sign.
                if (!MaxTemp.HasValue) return "N/A";
                return String.Format("{0}°", MaxTemp);
            }
        }

        /// <summary>
        /// Formatted string of the min temperature. Handles null temp.
        /// </summary>
        public string FormattedMinTemp
        {
            get
            {
                if (!MinTemp.HasValue) return "N/A";
                return String.Format("{0}°", MinTemp);
            }
        }

        /// <summary>
        /// Format the date to day of week
        /// </summary>
        public string FormattedDay
        {
            // ValidDate must have a value; a null date throws rather than giving an empty string.
            get { return ValidDate.Value.ToString("dddd"); }
        }

        /// <summary>
        /// Represents an Interval of weather
        /// </summary>
        public class DayPart
        {
            /// <summary>
            /// Wind and Narrative are created up front so the formatted properties can read Wind
            /// members without a null check.
            /// </summary>
            public DayPart()
            {
                this.Wind = new Wind();
                this.Narrative = new NarrativeForecast();
            }
            /// <summary>
            /// Humidity as 76 for 76%
            /// </summary>
            public int? Humidity
            {
                get;
                set;
            }

            /// <summary>
            ///  direction and speed pair
            /// </summary>
            public Wind Wind
            {
                get;
                set;
            }

            /// <summary>
            /// probability of precipitation represented as an int - 88
            /// </summary>
            public int? Pop
            {
                get;
                set;
            }

            /// <summary>
            /// UVIndex for the day
            /// </summary>
            public int? UV
            {
                get;
                set;
            }

            public int? IconCode
            {
                get;
                set;
            }

            public string Phrase
            {
                get;
                set;
            }

            public UnitSystem CurrentUnit
            {
                get;
                set;
            }

            public NarrativeForecast Narrative { get; set; }

            /// <summary>
            /// Formatted humidity - adds the numeric sign. Handles Nullable properties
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
            /// Do our scale and directions conlesce. Cases:
            /// Null wind direction and speed, Valid direction, valid speed + scale
            /// </summary>
            public string FormattedWind
            {
                get
                {
                    // With no direction and no speed the wind shows "--".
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

            /// <summary>
            /// formatted wind speed takes into account the ref and nullability
            /// </summary>
            public string FormattedWindSpeed
            {
                get
                {
                    // A missing speed gives an empty string, not "--" as in FormattedHumidity.
                    if (!Wind.Speed.HasValue) return "";
                    return (CurrentUnit == UnitSystem.English ? String.Format("{0} mph", Wind.Speed) : String.Format("{0} km", Wind.Speed));
                }
            }

            /// <summary>
            /// Adds the % sign to the given value
            /// </summary>
            public string FormattedPrecip
            {
                get
                {
                    if (!Pop.HasValue) return string.Empty;
                    // Unlike the hourly model, there is a space before the percent sign, for
                    // example "40 %".
                    return String.Format("{0} %", Pop);
                }
            }
            
            /// <summary>
            /// UVIndex Conversion and size reference
            /// </summary>
            public string FormattedUV
            {
                get
                {
                    if (!UV.HasValue) return String.Empty;
                    // The UV index scale: up to 2 Low, 3 to 5 Moderate, 6 and 7 High, 8 to 10 Very
                    // High, above 10 Extreme.
                    switch (UV.Value)
                    {
                        case (1):
                            return "1 Low";
                        case 2:
                            return "2 Low";
                        case 3:
                            return "3 Moderate";
                        case 4:
                            return "4 Moderate";
                        case 5:
                            return "5 Moderate";
                        case 6:
                            return "6 High";
                        case 7:
                            return "7 High";
                        case 8:
                            return "8 Very High";
                        case 9:
                            return "9 Very High";
                        case 10:
                            return "10 Very High";
                        default:
                            return String.Format("{0} {1}", UV, UV > 10 ? "Extreme" : "Low");
                    };
                }
            }

            
        }
    }

    /// <summary>
    /// SwitchScale converts each item, which tracks its own unit, and records the unit.
    /// </summary>
    public class DailyForecastCollection : ObservableCollection<DailyForecast>, IUnitConverter
    {
        public DailyForecastCollection()
            : base()
        {
        }

        public DailyForecastCollection(IEnumerable<DailyForecast> df)
        {
            foreach (var d in df)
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
        /// Change all the item in the collection
        /// </summary>
        /// <param name="unit"></param>
        public void SwitchScale(UnitSystem unit)
        {
            // Each item skips the switch when it already holds the unit, so items in mixed units
            // all end in the requested one.
            foreach (var d in this)
            {
                d.SwitchScale(unit);
            }
            this.CurrentUnit = unit;
        }
    }
}
