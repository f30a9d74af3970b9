/*
 * Formats one hourly forecast into display strings for a single hourly tile, each set through a
 * property that raises PropertyChanged. The forecast constructor does all the work; the
 * parameterless one leaves every value at its default.
 */
using SELREFEN.Win7.Services;

namespace SELREFEN.Win7.UI.Controls.Hourly
{
    public class HourlyViewModelItem : BaseViewModel
    {
        private string displayDay;
        private string displayTime;
        private string humidity;
        private string iconPath;
        private string phrase;
        private string precip;
        private string temp;
        private string uvIndex;
        private double windDirection;
        private string windSpeed;

        public HourlyViewModelItem()
        {
        }

        public HourlyViewModelItem(Models.Weather.HourlyForecast hrly) : this()
        {
            // Any unit system other than English is labelled kmh.
            var windUnits = AppServices.Settings.LocalSettings.Units == Models.Weather.UnitSystem.English ? "mph" : "kmh";
            // Format h tt shows 3 PM as "3 PM" and ddd gives the abbreviated day name; both follow
            // the current culture and fall back to an empty string when the date is missing.
            DisplayTime = !hrly.Date.HasValue ? "" : hrly.Date.Value.ToString("h tt");
            DisplayDay = !hrly.Date.HasValue ? "" : hrly.Date.Value.ToString("ddd");
            // The icon path is a pack URI into this assembly's WxIcons folder, named by the
            // forecast's icon code.
            IconPath = string.Format("/SELREFEN.Win7.UI;component/Assets/WxIcons/{0}.png", hrly.IconCode);
            // Humidity 65 becomes "65%"; a missing value shows "n/a".
            Humidity = hrly.Humidity.HasValue ? string.Format("{0}%", hrly.Humidity.Value) : "n/a";
            Phrase = hrly.Text;
            Temp = string.Format("{0}°", hrly.Temp);
            // A POP of 40 gives "40%".
            Precip = string.Format("{0}%", hrly.POP);
            // Joins direction text, speed and unit, so NW, 10 and English units give "NW 10 mph".
            WindSpeed = string.Format("{0} {1} {2}", hrly.Wind.DirectionString, hrly.Wind.Speed, windUnits);
            // The raw angle is kept as a number rather than text.
            WindDirection = hrly.Wind.WindDirectionAngle;
            UvIndex = hrly.UV.Index.ToString();
        }

        /// <summary>
        /// Each setter stores and notifies on every assignment; the name passed must match the
        /// property name or bound controls won't refresh.
        /// </summary>
        public string DisplayTime
        {
            get { return displayTime; }
            set
            {
                displayTime = value;
                RaisePropertyChanged("DisplayTime");
            }
        }

        public string DisplayDay
        {
            get { return displayDay; }
            set
            {
                displayDay = value;
                RaisePropertyChanged("DisplayDay");
            }
        }

        public string Humidity
        {
            get { return humidity; }
            set
            {
                humidity = value;
                RaisePropertyChanged("Humidity");
            }
        }

        public string IconPath
        {
            get { return iconPath; }
            set
            {
                iconPath = value;
                RaisePropertyChanged("IconPath");
            }
        }

        public string Phrase
        {
            get { return phrase; }
            set
            {
                phrase = value;
                RaisePropertyChanged("Phrase");
            }
        }

        public string Precip
        {
            get { return precip; }
            set
            {
                precip = value;
                RaisePropertyChanged("Precip");
            }
        }

        public string UvIndex
        {
            get { return uvIndex; }
            set
            {
                uvIndex = value;
                RaisePropertyChanged("UvIndex");
            }
        }

        public double WindDirection
        {
            get { return windDirection; }
            set
            {
                windDirection = value;
                RaisePropertyChanged("WindDirection");
            }
        }

        public string WindSpeed
        {
            get { return windSpeed; }
            set
            {
                windSpeed = value;
                RaisePropertyChanged("WindSpeed");
            }
        }

        public string Temp
        {
            get { return temp; }
            set
            {
                temp = value;
                RaisePropertyChanged("Temp");
            }
        }
    }
}
