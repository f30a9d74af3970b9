/*
 * Shows grass, weed and tree pollen forecasts for the current view location, one day at a time out
 * of up to three. Load sends a usage beacon, subscribes to location and seasonal update messages
 * and calls Init. Init fetches all three collections from a SeasonalProvider, labels the three day
 * headers, sets the day selection flags and picks each type's entry for CurrentIndex. The day
 * buttons reach ShowNav through NavClickedCmd, and ShowNav reloads with a new index. UnLoad
 * removes the same two handlers that Load added.
 */
using System;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;

namespace SELREFEN.Win7.UI.Controls.Seasonal.Pollen
{
    public class PollenViewModel : BaseViewModel
    {
        #region Private Property

        private string today;
        private string tomorrow;
        private string dayAfterTomorrow;       
        /// <summary>
        /// Index of the shown day (0 today, 1 tomorrow, 2 the day after), used to index all three
        /// collections at once.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Init sets these from CurrentIndex, so for each index from 0 to 2 exactly one flag is
        /// true and a view can bind them to toggle states.
        /// </summary>
        private bool isTodaySelected;
        private bool isTomorrowSelected;
        private bool isDayAfterTomorrowSelected;
        private WxIndex grassPollen;
        private WxIndex weedPollen;
        private WxIndex treePollen;

        #endregion

        #region Public Property

        public string Today
        {
            get { return this.today; }
            set
            {
                this.today = value;
                RaisePropertyChanged("Today");
            }
        }

        public string Tomorrow
        {
            get { return this.tomorrow; }
            set
            {
                this.tomorrow = value;
                RaisePropertyChanged("Tomorrow");
            }
        }

        public string DayAfterTomorrow
        {
            get { return this.dayAfterTomorrow; }
            set
            {
                this.dayAfterTomorrow = value;
                RaisePropertyChanged("DayAfterTomorrow");
            }
        }

        public int CurrentIndex
        {
            get { return this.currentIndex; }
            set { this.currentIndex = value; RaisePropertyChanged("CurrentIndex");}
        }

        public bool IsTodaySelected
        {
            get { return this.isTodaySelected; }
            set { this.isTodaySelected = value; RaisePropertyChanged("IsTodaySelected");}
        }

        public bool IsTomorrowSelected
        {
            get { return this.isTomorrowSelected; }
            set { this.isTomorrowSelected = value; RaisePropertyChanged("IsTomorrowSelected");}
        }

        public bool IsDayAfterTomorrowSelected
        {
            get { return this.isDayAfterTomorrowSelected; }
            set { this.isDayAfterTomorrowSelected = value; RaisePropertyChanged("IsDayAfterTomorrowSelected"); }
        }

        /// <summary>
        /// These are plain auto-properties with no change notification; views see new data through
        /// GrassPollen, WeedPollen and TreePollen, which are set from these collections after each
        /// load.
        /// </summary>
        public WxIndexCollection GrassPollenCollection { get; set; }

        public WxIndexCollection WeedPollenCollection { get; set; }

        public WxIndexCollection TreePollenCollection { get; set; }

        public WxIndex GrassPollen
        {
            get { return this.grassPollen; }
            set
            {
                this.grassPollen = value;
                RaisePropertyChanged("GrassPollen");
            }
        }

        public WxIndex WeedPollen
        {
            get { return this.weedPollen; }
            set
            {
                this.weedPollen = value;
                RaisePropertyChanged("WeedPollen");
            }
        }

        public WxIndex TreePollen
        {
            get { return this.treePollen; }
            set
            {
                this.treePollen = value;
                RaisePropertyChanged("TreePollen");
            }
        }

        /// <summary>
        /// Builds a new command on each read; the command parameter is the day name that ShowNav
        /// matches.
        /// </summary>
        public RelayCommand NavClickedCmd
        {
            get { return new RelayCommand(this.ShowNav); }
        }

        #endregion

        /// <summary>
        /// Empty collections here keep Count readable until Init replaces them with fetched
        /// results.
        /// </summary>
        public PollenViewModel()
        {
            this.GrassPollenCollection = new WxIndexCollection();
            this.WeedPollenCollection = new WxIndexCollection();
            this.TreePollenCollection = new WxIndexCollection();
        }

        #region Public Method

        public override void Load()
        {
            base.Load();
            AppServices.Metrics.SendBeacon(BeaconType.Pollen);

            //Register
            Messenger.Register<ViewLocationUpdated>(this.OnViewLocationUpdated);
            // Both handlers are registered before the first Init, so an update that arrives while
            // it is still loading also triggers a refresh.
            Messenger.Register<SeasonalUpdated>(this.OnSeasonalUpdated);

            //Refresh data            
            this.Init(0);
        }

        public override void UnLoad()
        {
            base.UnLoad();

            //Unregister
            Messenger.UnRegister<SeasonalUpdated>(this.OnSeasonalUpdated);
            // Removes the same delegates Load registered, so updates stop reaching this view model
            // after unload.
            Messenger.UnRegister<ViewLocationUpdated>(this.OnViewLocationUpdated);
        }

        #endregion

        #region Private Method

        private void OnSeasonalUpdated(SeasonalUpdated msg)
        {
            // Only updates for the location on screen matter; passing CurrentIndex keeps the
            // selected day selected after the refresh.
            if (msg.Loc.Key == AppServices.Locations.CurrentViewLocation.Key)
            {
                //Refresh data   
                this.Init(this.CurrentIndex);
            }
        }

        /// <summary>
        /// A new view location always resets the view to the first day.
        /// </summary>
        private void OnViewLocationUpdated (ViewLocationUpdated msg)
        {
            //Refresh data            
            this.Init(0);              
        }

        /// <summary>
        /// As async void, Init returns to its caller at the first await, so the properties change
        /// later, once all three requests finish; the requests run one after another in grass,
        /// weed, tree order.
        /// </summary>
        private async void Init(int index)
        {
            var svc = new SeasonalProvider();
            this.GrassPollenCollection = await svc.GetIndexCollection(AppServices.Locations.CurrentViewLocation, WxIndexType.GrassPollen);
            this.WeedPollenCollection = await svc.GetIndexCollection(AppServices.Locations.CurrentViewLocation, WxIndexType.WeedPollen);
            this.TreePollenCollection = await svc.GetIndexCollection(AppServices.Locations.CurrentViewLocation, WxIndexType.TreePollen);            
            // Headers come from the fetched data, not from CurrentIndex, so they are set before
            // the index changes.
            this.SetDayHeader(this.GrassPollenCollection, this.WeedPollenCollection, this.TreePollenCollection);   

            this.CurrentIndex = index;

            this.IsTodaySelected = (this.CurrentIndex == 0);
            this.IsTomorrowSelected = (this.CurrentIndex == 1);
            this.IsDayAfterTomorrowSelected = (this.CurrentIndex == 2);

            this.GetPollenInformationByDate();
        }

        /// <summary>
        /// The parameter is matched case-insensitively against DAY1, DAY2 and DAY3; any other value
        /// only sends the beacon, and a null parameter throws on ToString.
        /// </summary>
        private void ShowNav(object navigation)
        {
            AppServices.Metrics.SendBeacon(BeaconType.PollenDateChange);
            switch (navigation.ToString().ToUpper())
            {
                case "DAY1":                    
                    this.Init(0);
                    // This runs as soon as Init yields at its first await, so it reads the
                    // collections and CurrentIndex as they stood before; Init sets both and calls
                    // it again when its requests finish.
                    this.GetPollenInformationByDate();
                    break;

                case  "DAY2":
                    this.Init(1);
                    this.GetPollenInformationByDate();
                    break;

                case  "DAY3":
                    this.Init(2);
                    this.GetPollenInformationByDate();
                    break;
            }
        }

        private void GetPollenInformationByDate()
        {
            // Each type is picked on its own: with CurrentIndex 2 and two grass entries,
            // GrassPollen becomes null while TreePollen and WeedPollen may still hold values.
            this.GrassPollen = this.GrassPollenCollection.Count > this.CurrentIndex ? this.GrassPollenCollection[this.CurrentIndex] : null;
            this.TreePollen = this.TreePollenCollection.Count > this.CurrentIndex ? this.TreePollenCollection[this.CurrentIndex] : null;
            this.WeedPollen = this.WeedPollenCollection.Count > this.CurrentIndex ? this.WeedPollenCollection[this.CurrentIndex] : null;
        }

        /// <summary>
        /// Dates come from the first non-empty collection in grass, weed, tree order; if grass is
        /// empty and weed has three entries, all three labels come from weed.
        /// </summary>
        private void SetDayHeader(WxIndexCollection grass, WxIndexCollection weed, WxIndexCollection tree)
        {
            WxIndexCollection collectionWithDates = new WxIndexCollection();
            if (grass.Count > 0)
            {
                collectionWithDates = grass;                
            }

            if (collectionWithDates.Count == 0 && weed.Count > 0)
            {
                collectionWithDates = weed;
            }

            if (collectionWithDates.Count == 0 && tree.Count > 0)
            {
                collectionWithDates = tree;
            }

            // A slot beyond the chosen collection's length gets an empty label, so two entries
            // leave DayAfterTomorrow empty.
            this.Today = this.GetDayLabel(collectionWithDates.Count > 0 ? collectionWithDates[0] : null);
            this.Tomorrow = this.GetDayLabel(collectionWithDates.Count > 1 ? collectionWithDates[1] : null);
            this.DayAfterTomorrow = this.GetDayLabel(collectionWithDates.Count > 2 ? collectionWithDates[2] : null);            
        }

        private string GetDayLabel (WxIndex idx)
        {
            if (idx == null)
            {
                return string.Empty;
            }

            // Only the date part is compared with the local date; a night entry dated today reads
            // "Tonight".
            if (idx.DateAndTime != null && idx.DateAndTime.Value.Date == DateTime.Now.Date)
            {
                return (idx.DayPart == DayPart.Night) ? "Tonight" : "Today";
            }
            else if (idx.DateAndTime != null && idx.DateAndTime.Value.Date == DateTime.Now.Date.AddDays(1))
            {
                return "Tomorrow";
            }                        

            // Dates other than today or tomorrow show the English day name from DayOfWeek, such as
            // "Wednesday"; a missing date gives an empty label.
            return idx.DateAndTime == null ? string.Empty : idx.DateAndTime.Value.Date.DayOfWeek.ToString();
        }

        #endregion
    }
}
