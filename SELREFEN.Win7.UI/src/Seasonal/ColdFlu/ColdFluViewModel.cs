/*
 * Backs the cold and flu panel. On load it fetches the flu reports for the current view location,
 * keeps those from the past year and shows them four at a time with up and down paging. Init does
 * the fetch and resets the paging, and it runs again on every ViewLocationUpdated message received
 * between Load and UnLoad. The page number is kept in currentIndex, counted from 1, and
 * maxSplitIndex is the last page. The up and down commands move the page within that range,
 * recompute which buttons are enabled and replace FluActivityDisplay with that page's records.
 */
using System;
using System.Linq;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Weather;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Models.Messages;

namespace SELREFEN.Win7.UI.Controls.Seasonal.ColdFlu
{
    public class ColdFluViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Every report kept by the last load after the one-year filter; pages are cut from it by
        /// index, and maxCount holds its count.
        /// </summary>
        private FluActivityCollection fluActivities;
        /// <summary>
        /// Reports per page; it sets both the page count in Init and the slice bounds in
        /// GetRecords.
        /// </summary>
        private const int maxDisplayCount = 4;
        string fluReportText;
        public string FluReportText
        {
            get
            {
                return fluReportText;
            }
            set
            {
                fluReportText = value;
                RaisePropertyChanged("FluReportText");
            }
        }

        string noDataText;
        public string NoDataText
        {
            get
            {
                return noDataText;
            }
            set
            {
                noDataText = value;
                RaisePropertyChanged("NoDataText");
            }
        }

        /// <summary>
        /// Count of fluActivities at the last load, used by GetRecords as the upper bound of every
        /// slice.
        /// </summary>
        private int maxCount ;
        /// <summary>
        /// Current page, counted from 1; it stays 0 until a load returns at least one report.
        /// </summary>
        private int currentIndex ;
        /// <summary>
        /// Number of pages, and so the highest value currentIndex may reach; it is 0 while there
        /// are no reports.
        /// </summary>
        private int maxSplitIndex ;
        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty list; Init replaces it after each fetch.
        /// </summary>
        public ColdFluViewModel()
        {
            this.fluActivities = new FluActivityCollection();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// load viewmodel
        /// </summary>
        public override void Load()
        {
            base.Load();
            // Init is async and not awaited, so Load goes on to register and send the beacon while
            // the fetch is still running.
            Init();
            // From here until UnLoad, each change of view location reloads the reports through
            // Init.
            Messenger.Register<ViewLocationUpdated>(OnViewLocationUpdated);
            AppServices.Metrics.SendBeacon(BeaconType.ColdFlu);
        }

        /// <summary>
        /// unload viewmodel
        /// </summary>
        public override void UnLoad()
        {
            base.UnLoad();
            // Without this, location changes would still call Init on the unloaded view model.
            Messenger.UnRegister<ViewLocationUpdated>(OnViewLocationUpdated);
        }

        #region ShowNav
        /// <summary>
        /// The enabled flags are recomputed by IsEnableNav after every page move, while the visible
        /// flags only show whether there is data to page through.
        /// </summary>
        bool isEnableUpNav;
        public bool IsEnableUpNav
        {
            get
            {
                return isEnableUpNav;
            }
            set
            {
                isEnableUpNav = value;
                RaisePropertyChanged("IsEnableUpNav");
            }
        }

        bool isEnableDownNav;
        public bool IsEnableDownNav
        {
            get
            {
                return isEnableDownNav;
            }
            set
            {
                isEnableDownNav = value;
                RaisePropertyChanged("IsEnableDownNav");
            }
        }


        FluActivityCollection fluActivityDisplay;
        public FluActivityCollection FluActivityDisplay
        {
            get
            {
                return fluActivityDisplay;
            }
            set
            {
                fluActivityDisplay = value;
                RaisePropertyChanged("FluActivityDisplay");
            }
        }

        /// <summary>
        /// Each read builds a new command around ShowNav; the command parameter names the
        /// direction.
        /// </summary>
        public RelayCommand NavClickedCmd
        {
            get { return new RelayCommand(ShowNav); }
        }

        bool isUpNavVisible;
        public bool IsUpNavVisible
        {
            get
            {
                return isUpNavVisible;
            }
            set
            {
                isUpNavVisible = value;
                RaisePropertyChanged("IsUpNavVisible");
            }
        }

        bool isDownNavVisible;
        public bool IsDownNavVisible
        {
            get
            {
                return isDownNavVisible;
            }
            set
            {
                isDownNavVisible = value;
                RaisePropertyChanged("IsDownNavVisible");
            }
        }



        #endregion
        #endregion

        #region Protected methods
        /// <summary>
        /// Loads the flu activity of the last year for the current view location
        /// </summary>
        async void Init()
        {
            // A reload, such as after a location change, always restarts at the first page and
            // drops the previous location's reports, text and paging.
            currentIndex = 0;
            maxSplitIndex = 0;
            FluActivityDisplay = new FluActivityCollection();
            NoDataText = string.Empty;
            IsUpNavVisible = false;
            IsDownNavVisible = false;
            // The title is set before the fetch, so it shows while the reports load.
            FluReportText = "Flu Report for " + AppServices.Locations.CurrentViewLocation.State;
            SeasonalProvider seasonProvider = new SeasonalProvider();
            // Captured before the await so the code can tell afterwards whether the view location
            // has changed in the meantime.
            var loc = AppServices.Locations.CurrentViewLocation;

            FluActivityCollection fluActivityData = await seasonProvider.GetFluActivityCollection(AppServices.Locations.CurrentViewLocation);
            // A slower load for a place no longer viewed is dropped; the newer load fills the page.
            if (!object.Equals(loc, AppServices.Locations.CurrentViewLocation))
                return;
            // Keeps only reports dated within one year before now, in the order the provider
            // returned them.
            this.fluActivities = new FluActivityCollection(fluActivityData.Where(o => o.DateAndTime.Value >= DateTime.Now.AddYears(-1)));

            maxCount = this.fluActivities.Count;
            if (maxCount > 0)
            {
                // Moves from 0 to the first page.
                currentIndex++;
                IsUpNavVisible = true;
                IsDownNavVisible = true;
                // The division runs in decimal so a partial last page still counts: 10 reports
                // give 10 / 4 = 2.5, rounded up to 3 pages, and 8 reports give exactly 2.
                maxSplitIndex = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(maxCount) / maxDisplayCount));
                // With a single page both buttons are shown but disabled, since page 1 is both the
                // first and the last page.
                IsEnableUpNav = IsEnableNav(currentIndex, true);
                IsEnableDownNav = IsEnableNav(currentIndex, false);
                FluActivityDisplay = GetRecords(currentIndex);
            }
            else
            {
                // With no reports, only this text is set; the paging stays as reset above.
                NoDataText = "No Data Available";
            }
        }

        /// <summary>
        /// ShowNav method
        /// </summary>
        /// <param name="navigation">paramater to navigate</param>
        void ShowNav(object navigation)
        {
            // Passes the command parameter on as text; Navigate matches it without regard to case.
            Navigate((navigation).ToString());

        }

        #region Navigate
        void Navigate(string click)
        {
            // Any value other than up or down leaves the page and the display unchanged.
            switch (click.ToUpper())
            {
                case "UP":
                    UpNavClick();
                    FluActivityDisplay = GetRecords(currentIndex);
                    break;
                case "DOWN":
                    DownNavClick();
                    FluActivityDisplay = GetRecords(currentIndex);
                    break;
            }
        }
        #endregion

        #region GetRecords
        /// <summary>
        /// index is a page number counted from 1, and the check against maxCount cuts the last page
        /// short.
        /// </summary>
        FluActivityCollection GetRecords(int index)
        {
            int startIndex = 0;
            int endIndex = 0;
            // Page 3 reads indexes 8 to 11.
            startIndex = (index - 1) * maxDisplayCount;
            endIndex = index * maxDisplayCount;
            FluActivityCollection fluActivityDisplay = new FluActivityCollection();
            // With 10 reports, page 3 loops over 8 to 11 but adds only 8 and 9. The result is
            // always a new collection, so setting FluActivityDisplay raises a change.
            for (int i = startIndex; i < endIndex; i++)
            {
                if (i < maxCount)
                {
                    fluActivityDisplay.Add(fluActivities[i]);
                }
            }
            return fluActivityDisplay;
        }
        #endregion

        #region IsEnableNav
        /// <summary>
        /// Up is disabled only on page 1 and down only on the last page; every other case returns
        /// true.
        /// </summary>
        private bool IsEnableNav(int currIndex, bool isUpNav)
        {
            if (isUpNav)
            {
                if (currIndex == 1)
                {
                    return false;
                }
            }
            else
            {
                if (currIndex == maxSplitIndex)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region UpNavClick
        private void UpNavClick()
        {
            // Stops at page 1, so a click there leaves the page as it is and only refreshes the
            // flags.
            if (currentIndex != 1)
            {
                currentIndex--;
            }
            IsEnableUpNav = IsEnableNav(currentIndex, true);
            IsEnableDownNav = IsEnableNav(currentIndex, false);
        }
        #endregion

        #region DownNavClick
        private void DownNavClick()
        {
            // Stops at the last page, so a click there leaves the page as it is and only refreshes
            // the flags.
            if (currentIndex != maxSplitIndex)
            {
                currentIndex++;
            }
            IsEnableUpNav = IsEnableNav(currentIndex, true);
            IsEnableDownNav = IsEnableNav(currentIndex, false);
        }
        #endregion
        #endregion

        #region Private methods

        /// <summary>
        /// On view location updated
        /// </summary>
        /// <param name="msg">Message received on view location updated</param>
        private void OnViewLocationUpdated(ViewLocationUpdated msg)
        {
            // Reloads everything for the new location; a fetch still running for the old one is
            // dropped by the location check in Init.
            Init();
        }
        #endregion
    }
}
