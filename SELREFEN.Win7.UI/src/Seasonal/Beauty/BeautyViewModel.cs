/*
 * Backs the beauty view with a three-day selector and a forecast part to display. Load fetches the
 * daily forecast for the location in view, selects the first day, sets the arrow flags and picks
 * CurrentForecast from the entry dated today. The view's command sends "left" or "right" to
 * Navigate, which steps CurrentIndex within 1 to 3. SelectDayByCurrentIndex then turns that index
 * into exactly one true flag among IsTodaySelected, IsTomorrowSelected and
 * IsDayAfterTomorrowSelected. Day1 to Day3 are plain Day objects, and only their DayPart is read,
 * to choose between the day and night parts of today's entry.
 */
namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    using System;
    using System.Linq;
    using SELREFEN.Win7.Models.Location;
    using SELREFEN.Win7.Models.Weather;
    using SELREFEN.Win7.Services;
    using SELREFEN.Win7.Services.Weather;

    /// <summary>
    /// Describes Beauty ViewModel calclulates and holdes beauty data
    /// </summary>
    public class BeautyViewModel : BaseViewModel
    {

        #region Fields
        /// <summary>
        /// Upper bound of the 1-based day index. It matches the three Day properties and the three
        /// cases in SelectDayByCurrentIndex, so raising it without adding cases leaves the
        /// selection flags unchanged at the new indexes.
        /// </summary>
        private int maxIndex = 3;

        private Day day1;

        private Day day2;

        private Day day3;

        private bool isTodaySelected;

        private bool isTomorrowSelected;

        private bool isDayAfterTomorrowSelected;

        /// <summary>
        /// 1 maps to today, 2 to tomorrow and 3 to the day after, as in SelectDayByCurrentIndex. It
        /// is 0 until Init runs.
        /// </summary>
        private int currentIndex;

        private bool isEnableLeftNav;

        private bool isEnableRightNav;

        /// <summary>
        /// Holds either the day part or the night part of the forecast entry dated today, as chosen
        /// in GetTemperature.
        /// </summary>
        private DailyForecast.DayPart currentForecast;

        private string today;
        #endregion Fields

        #region Constructor and Destructor

        /// <summary>
        /// The three Day objects exist before Init runs, so GetTemperature always has a Day whose
        /// DayPart it can read. Their DayPart keeps the enum's default value unless it is set
        /// elsewhere.
        /// </summary>
        public BeautyViewModel()
        {
            this.Day1 = new Day();
            this.Day2 = new Day();
            this.Day3 = new Day();
        }

        #endregion

        #region Properties

        public Day Day1
        {
            get
            {
                return this.day1;
            }

            set
            {
                this.day1 = value;
                this.RaisePropertyChanged("Day1");
            }
        }

        public Day Day2
        {
            get
            {
                return this.day2;
            }

            set
            {
                this.day2 = value;
                this.RaisePropertyChanged("Day2");
            }
        }

        public Day Day3
        {
            get
            {
                return this.day3;
            }

            set
            {
                this.day3 = value;
                this.RaisePropertyChanged("Day3");
            }
        }

        /// <summary>
        /// Gets or sets day forecast collection
        /// </summary>
        public DailyForecastCollection DailyForecastColl { get; set; }

        /// <summary>
        /// Bound by the view; it raises PropertyChanged whenever GetTemperature assigns it.
        /// </summary>
        public DailyForecast.DayPart CurrentForecast
        {
            get
            {
                return this.currentForecast;
            }

            set
            {
                this.currentForecast = value;
                this.RaisePropertyChanged("CurrentForecast");
            }
        }

        public string Today
        {
            get
            {
                return this.today;
            }

            set
            {
                this.today = value;
                this.RaisePropertyChanged("Today");
            }
        }

        /// <summary>
        /// Gets or sets Tomorrow
        /// </summary>
        public string Tomorrow { get; set; }

        /// <summary>
        /// Gets or sets DayAfterTomorrow
        /// </summary>
        public string DayAfterTomorrow { get; set; }

        public int CurrentIndex
        {
            get
            {
                return this.currentIndex;
            }

            set
            {
                this.currentIndex = value;
                this.RaisePropertyChanged("CurrentIndex");
            }
        }

        public bool IsTodaySelected
        {
            get
            {
                return this.isTodaySelected;
            }

            set
            {
                this.isTodaySelected = value;
                this.RaisePropertyChanged("IsTodaySelected");
            }
        }

        public bool IsTomorrowSelected
        {
            get
            {
                return this.isTomorrowSelected;
            }

            set
            {
                this.isTomorrowSelected = value;
                this.RaisePropertyChanged("IsTomorrowSelected");
            }
        }

        public bool IsDayAfterTomorrowSelected
        {
            get
            {
                return this.isDayAfterTomorrowSelected;
            }

            set
            {
                this.isDayAfterTomorrowSelected = value;
                this.RaisePropertyChanged("IsDayAfterTomorrowSelected");
            }
        }

        public bool IsEnableLeftNav
        {
            get
            {
                return this.isEnableLeftNav;
            }

            set
            {
                this.isEnableLeftNav = value;
                this.RaisePropertyChanged("IsEnableLeftNav");
            }
        }

        public bool IsEnableRightNav
        {
            get
            {
                return this.isEnableRightNav;
            }

            set
            {
                this.isEnableRightNav = value;
                this.RaisePropertyChanged("IsEnableRightNav");
            }
        }

        public RelayCommand NavClickedCmd
        {
            get
            {
                // Bind to tag data
                return new RelayCommand(this.ShowNav);
            }
        }

        #endregion

        #region public methods
        public override void Load()
        {
            base.Load();
            this.Init(AppServices.Locations.CurrentViewLocation);
        }
        #endregion

        #region Private Protected methods

        /// <summary>
        /// Being async void and started from Load, it lets Load return before the forecast arrives.
        /// The index, flags and CurrentForecast are set only after the await completes, and an
        /// exception from the fetch does not reach Load's caller.
        /// </summary>
        private async void Init(Location loc)
        {            
            DailyProvider dailyProvider = new DailyProvider();
                // DailyForecastColl is replaced as a whole, and its auto-property raises no change
                // notification, unlike the other properties here.
                this.DailyForecastColl = await dailyProvider.GetDailyForecast(loc, 2, AppServices.Settings.LocalSettings.Units);

                // Reset to 1 on every load, so a reload starts at today whatever the earlier
                // navigation was.
                this.CurrentIndex = 1;

                this.SelectDayByCurrentIndex(this.CurrentIndex);

                // At index 1, this gives left false and right true, because 1 differs from
                // maxIndex 3.
                this.IsEnableLeftNav = this.IsEnableNav(this.CurrentIndex, true);

                this.IsEnableRightNav = this.IsEnableNav(this.CurrentIndex, false);

                // Only Init sets CurrentForecast. Stepping with Navigate updates the selection
                // flags but leaves CurrentForecast as it was.
                this.ShowTemperatureInformation(this.CurrentIndex);
        }

        /// <summary>
        /// Callers pass exactly one true value, so only one day is shown as selected at a time.
        /// </summary>
        private void SelectDay(bool today, bool tomorrow, bool dayAfterTomorrow)
        {
            this.IsTodaySelected = today;
            this.IsTomorrowSelected = tomorrow;
            this.IsDayAfterTomorrowSelected = dayAfterTomorrow;
        }

        private void LeftNavClick()
        {
            // Holds the index at 1, so a left click on today only recomputes the arrow flags.
            if (this.CurrentIndex != 1)
            {
                // Decrease the value of current index
                this.CurrentIndex -= 1;
            }

            this.IsEnableLeftNav = this.IsEnableNav(this.CurrentIndex, true);
            this.IsEnableRightNav = this.IsEnableNav(this.CurrentIndex, false);
        }

        private void RightNavClick()
        {
            // Holds the index at maxIndex, so a right click on the third day only recomputes the
            // flags.
            if (this.CurrentIndex != maxIndex)
            {
                // Increment the value of current index
                this.CurrentIndex += 1;
            }

            this.IsEnableRightNav = this.IsEnableNav(this.CurrentIndex, false);
            this.IsEnableLeftNav = this.IsEnableNav(this.CurrentIndex, true);
        }

        /// <summary>
        /// Left is disabled only at 1, and right only at maxIndex. For example, index 2 enables
        /// both arrows, and index 3 gives left true and right false.
        /// </summary>
        private bool IsEnableNav(int currIndex, bool isLeftNav)
        {
            if (isLeftNav)
            {
                if (currIndex == 1)
                {
                    return false;
                }
            }
            else
            {
                if (currIndex == maxIndex)
                {
                    return false;
                }
            }

            return true;           
        }

        private void SelectDayByCurrentIndex(int currentIndex)
        {
            // Indexes outside 1 to 3 match no case and leave all three flags as they were.
            switch (currentIndex)
            {
                case 1:
                    {
                        this.SelectDay(true, false, false);
                        break;
                    }

                case 2:
                    {
                        this.SelectDay(false, true, false);
                        break;
                    }

                case 3:
                    {
                        this.SelectDay(false, false, true);
                        break;
                    }
            }
        }

        private void Navigate(string click)
        {
            // Matching is case-insensitive through ToUpper, and other strings are ignored.
            // Example: from index 1, "RIGHT" gives index 2, IsTomorrowSelected true and both
            // arrows enabled.
            switch (click.ToUpper())
            {
                case "LEFT":
                    this.LeftNavClick();
                    this.SelectDayByCurrentIndex(this.CurrentIndex);
                    break;

                case "RIGHT":
                    this.RightNavClick();
                    this.SelectDayByCurrentIndex(this.CurrentIndex);
                    break;
            }
        }

        private void ShowNav(object navigation)
        {
            // The command parameter is converted to a string before Navigate matches it.
            this.Navigate(navigation.ToString());
        }

        private void GetBeautyData(int currentIndex)
        {
        }

        /// <summary>
        /// Maps the index to Day1, Day2 or Day3. Indexes outside 1 to 3 leave CurrentForecast
        /// unchanged.
        /// </summary>
        private void ShowTemperatureInformation(int currentIndex)
        {
            switch (currentIndex)
            {
                case 1:
                    this.GetTemperature(this.Day1);
                    break;

                case 2:
                    this.GetTemperature(this.Day2);
                    break;

                case 3:
                    this.GetTemperature(this.Day3);
                    break;
            }
        }

        private void GetTemperature(Day day)
        {
            // Picks the entry whose ValidDate falls on the local current date, whichever Day is
            // passed. The Day only decides between that entry's day and night parts. With no such
            // entry, CurrentForecast stays as it was.
            var today = DailyForecastColl.FirstOrDefault(o => o.ValidDate.Value.Date == DateTime.Now.Date);                   
            if (today == null)
                return;
            
                // DayPart.Day takes DayWx, and any other DayPart value takes NightWx.
                if (day.DayPart == DayPart.Day)
                {
                    CurrentForecast = today.DayWx;
                }
                else
                {
                    CurrentForecast = today.NightWx;
                }
        }

        /// <summary>
        /// Labels a WxIndex relative to the local current date. Today's date gives "Today" for the
        /// day part and "Tonight" for any other part, the next date gives "Tomorrow", and any later
        /// or earlier date gives the English weekday name from DayOfWeek.ToString, such as
        /// "Friday". A null index gives an empty string.
        /// </summary>
        private string GetDayLabel(WxIndex idx)
        {
            if (idx == null)
            {
                return string.Empty;
            }

            ////if date is today            
            if (idx.DateAndTime.HasValue && idx.DateAndTime.Value.Date == DateTime.Now.Date)
                                          {
                                              if (idx.DayPart != DayPart.Day)
                                              {
                                                  return "Tonight";
                                              }
                                              else
                                              {
                                                  return "Today";
                                              }
                                          }

                                          // if date is tomorrow
                                          if (idx.DateAndTime.HasValue && idx.DateAndTime.Value.Date == DateTime.Now.Date.AddDays(1))
                                          {
                                              return "Tomorrow";
                                          }

                                          // Reached only when the date is neither today nor
                                          // tomorrow. This check keeps Value from being read on a
                                          // missing date, which returns an empty string instead.
                                          if (!idx.DateAndTime.HasValue)
                                          {
                                              return string.Empty;
                                          }

                                          return idx.DateAndTime.Value.Date.DayOfWeek.ToString();
        }
        #endregion Private Protected methods
    }
}
