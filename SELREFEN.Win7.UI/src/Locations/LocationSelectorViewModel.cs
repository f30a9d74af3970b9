/*
 * Backs the location selector. AllLocations holds either the saved favorites or the latest search
 * results, and Locations holds the rows on screen, at most five at a time. Searches try DS2 first,
 * fall back to Bing, and sort by name. Each result is tagged false and each favorite true, which
 * LocationTemplateSelector uses to pick a row template. Paging keeps one index per row in
 * positions and moves the window one item at a time, wrapping at both ends. UnLoad removes the
 * delete listener that Load registers.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.UI.Windows.Main;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Maps;
using SELREFEN.Win7.UI.Controls.Video;

namespace SELREFEN.Win7.UI.Controls.Locations
{
    public class LocationSelectorViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows per page; positions must hold exactly this many entries, because the paging loops
        /// index it from 0 to MaxResults - 1.
        /// </summary>
        private const int MaxResults = 5;
        /// <summary>
        /// Each entry is the index last shown in that row; starting one before the first item makes
        /// the first ShowNextLocations show items 0 to 4.
        /// </summary>
        private readonly int[] positions = {-1, 0, 1, 2, 3};

        public LocationSelectorViewModel()
        {
            SearchResults = new ObservableCollection<Location>();
            Locations = new ObservableCollection<Location>();
            AllLocations = new ObservableCollection<Location>();
        }

        #region binding Properties

        private string searchTitle;
        public string SearchTitle
        {
            get { return searchTitle; }
            set
            {
                searchTitle = value;
                RaisePropertyChanged("SearchTitle");
            }
        }

        private Visibility isNavBtnVisible;
        public Visibility IsNavBtnVisible
        {
            get { return isNavBtnVisible; }
            set
            {
                isNavBtnVisible = value;
                RaisePropertyChanged("IsNavBtnVisible");
            }
        }

        private ObservableCollection<Location> searchResults;
        public ObservableCollection<Location> SearchResults
        {
            get { return searchResults; }
            set
            {
                searchResults = value;
                RaisePropertyChanged("SearchResults");
            }
        }

        public ObservableCollection<Location> Locations { get; set; }
        public ObservableCollection<Location> AllLocations { get; set; }

        #endregion

        #region Command Handlers

        public RelayCommand NextLocations
        {
            get { return new RelayCommand(ShowNextLocations); }
        }

        public RelayCommand PreviousLocations
        {
            get { return new RelayCommand(ShowPreviousLocations); }
        }

        public RelayCommand SelectedCity
        {
            get { return new RelayCommand(AddLocation); }
        }

        #endregion

        public override void Load()
        {
            SearchTitle = "Favorite Locations";
            LoadSavedLocations();
            Messenger.Register<LocationDeleted>(OnLocDeleted);
            base.Load();
        }

        public override void UnLoad()
        {
            Messenger.UnRegister<LocationDeleted>(OnLocDeleted);
            base.UnLoad();
        }

        /// <summary>
        /// Removes from both lists so the deleted place leaves the current page and later pages,
        /// then redraws the page from its first remaining row.
        /// </summary>
        private void OnLocDeleted(LocationDeleted msg)
        {
            AllLocations.Remove(msg.Loc);
            Locations.Remove(msg.Loc);
            Messenger.Send(new RefreshBannerAd());
            // With 7 items left and the page now starting at item 3, SetPositions(3) followed by
            // ShowNextLocations shows 3, 4, 5, 6, 0; an empty page restarts at item 0.
            SetPositions(Locations.Count > 0 ? AllLocations.IndexOf(Locations[0]) : 0);
            ShowNextLocations();
        }

        public async Task SearchLocations(string key)
        {
            // An empty box shows the saved favorites again instead of searching.
            if (string.IsNullOrEmpty(key))
            {
                LoadSavedLocations();
                return;
            }
            var tempLocs = new LocationCollection();
            var locProvider = new Services.Locations.LocationProvider();

            var ds2Locs = await locProvider.Ds2LocationSearch(key);
            // Bing is queried only when DS2 returns null or nothing, so the results never mix the
            // two sources.
            if (ds2Locs!=null && ds2Locs.Count > 0)
                foreach (var ds2Loc in ds2Locs){
                    tempLocs.Add(ds2Loc);
                }
            else
            {
                var bingLocs = await locProvider.BingLocationSearch(key);
                foreach (var bingLoc in bingLocs)
                {
                    tempLocs.Add(bingLoc);
                }
            }

            AllLocations.Clear();
            foreach (var item in tempLocs.OrderBy(o => o.Name))
            {
                item.Tag = false;
                AllLocations.Add(item);
            }
            SetPositions(0);
            ShowNextLocations();
            SearchTitle = "Select New Location";
            SetButtonVisibility();
        }

        private void LoadSavedLocations()
        {
            AllLocations.Clear();
            foreach (var loc in AppServices.Locations.SavedLocations.OrderBy(o => o.Name))
            {
                loc.Tag = true;
                AllLocations.Add(loc);
            }
            SetButtonVisibility();
            SetPositions(0);
            ShowNextLocations();
            SearchTitle = "Favorite Locations";
        }

        private void ShowNextLocations()
        {
            Locations.Clear();
            // Five or fewer items all fit, so they are shown in order and positions is left
            // unchanged.
            if (AllLocations.Count <= MaxResults)
            {
                foreach (var item in AllLocations)
                {
                    Locations.Add(item);
                }
                return;
            }
            for (var i = 0; i <= MaxResults - 1; i++)
            {
                // The comparison sees the old value v, and the second ++ yields v + 1, which the
                // assignment stores. Each slot therefore ends at v + 1, or at 0 once v is the last
                // index. With 7 items, positions 2, 3, 4, 5, 6 become 3, 4, 5, 6, 0.
                positions[i] = (positions[i]++ < AllLocations.Count-1) ? positions[i]++ : 0;

                Locations.Add(AllLocations[positions[i]]);
            }
        }

        /// <summary>
        /// Sets each row to the position before its item on the page that starts at first, so the
        /// next ShowNextLocations shows that page.
        /// </summary>
        private void SetPositions(int first)
        {
            positions[0] = first - 1;
            for (var i = 1; i <= MaxResults - 1; i++)
            {
                // Each later row follows the one before it and wraps to 0 past the last item, so a
                // page near the end continues from the start.
                positions[i] = (positions[i - 1] < AllLocations.Count - 1) ? positions[i - 1] + 1 : 0;
            }
        }

        private void ShowPreviousLocations()
        {
            Locations.Clear();
            if (AllLocations.Count <= MaxResults)
            {
                foreach (var item in AllLocations)
                {
                    Locations.Add(item);
                }
                return;
            }
            for (var i = 0; i <= MaxResults - 1; i++)
            {
                // This mirrors the forward step: each slot ends at v - 1, or at the last index
                // when v is 0 or less. With 7 items, positions 0 to 4 become 6, 0, 1, 2, 3.
                positions[i] = (positions[i]-- > 0) ? positions[i]-- : AllLocations.Count - 1;
                
                Locations.Add(AllLocations[positions[i]]);
            }
        }

        private void AddLocation(object item)
        {
            //Add location
            var location=item as Location;
            if (location == null) return;
            AppServices.Locations.AddLocation(location);

            Locations.Add(location);

            // Rebuilds both lists from the service's saved locations, so the new favorite appears
            // among them tagged true.
            LoadSavedLocations();
            Messenger.Send(new RemoveDisplayOverlay());
            
            var mainPage = MainWindow.GetCurrentPageType();

            // The banner ad is refreshed only when the current main page is neither the video page
            // nor the maps page.
            if (mainPage != typeof(VideoMain) && mainPage != typeof(MapsMain))
                Messenger.Send(new RefreshBannerAd());
        }

        private void SetButtonVisibility()
        {
            // The paging buttons appear only when there are more items than fit on one page.
            IsNavBtnVisible = AllLocations.Count <= MaxResults ? Visibility.Collapsed : Visibility.Visible;
        }
         
    }
}
