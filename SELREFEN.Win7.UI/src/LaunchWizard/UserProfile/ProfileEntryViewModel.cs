using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.UserProfile;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Locations;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Settings.Theme;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard.UserProfile
{
    /// <summary>
    /// The wizard's profile page: the default location, gender, year of birth and theme, which the
    /// summary reads back from the settings.
    /// </summary>
    public class ProfileEntryViewModel : BaseViewModel
    {
        private string searchText;
        private Location selectedLocation;
        private Gender gender;
        private string yearOfBirth;

        public ProfileEntryViewModel()
        {
            SearchResults = new ObservableCollection<Location>();
            Genders = Enum.GetValues(typeof(Gender));
            Themes = new ThemeViewModel();
        }

        public ObservableCollection<Location> SearchResults { get; set; }
        public Array Genders { get; set; }

        /// <summary>
        /// The theme list and selection of the settings' Theme page.
        /// </summary>
        public ThemeViewModel Themes { get; set; }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }

        public Location SelectedLocation
        {
            get { return selectedLocation; }
            set
            {
                selectedLocation = value;
                RaisePropertyChanged("SelectedLocation");
            }
        }

        public Gender Gender
        {
            get { return gender; }
            set
            {
                gender = value;
                RaisePropertyChanged("Gender");
            }
        }

        public string YearOfBirth
        {
            get { return yearOfBirth; }
            set
            {
                yearOfBirth = value;
                RaisePropertyChanged("YearOfBirth");
            }
        }

        public RelayCommand SearchCmd
        {
            get { return new RelayCommand(async () => await SearchLocations()); }
        }

        public RelayCommand LoadPreviousPage
        {
            get { return new RelayCommand(PreviousPage); }
        }

        public RelayCommand LoadNextPage
        {
            get { return new RelayCommand(NextPage); }
        }

        /// <summary>
        /// The theme handler is attached after the themes load, so only the user's choice sends
        /// ChangeTheme.
        /// </summary>
        public override void Load()
        {
            base.Load();
            Themes.Load();
            Themes.PropertyChanged += OnThemeChanged;
        }

        public override void UnLoad()
        {
            Themes.PropertyChanged -= OnThemeChanged;
            base.UnLoad();
        }

        public async Task SearchLocations()
        {
            var locs = await new LocationProvider().LocationSearch(SearchText);
            SearchResults.Clear();
            foreach (var loc in locs)
            {
                SearchResults.Add(loc);
            }
        }

        /// <summary>
        /// As the settings' Theme page: a theme other than the stored one goes to the theme service,
        /// which stores it.
        /// </summary>
        private void OnThemeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Themes.SelectedTheme != null && Themes.SelectedTheme.Type != AppServices.Settings.LocalSettings.BkgThemeType)
            {
                Messenger.Send(new ChangeTheme {NewTheme = Themes.SelectedTheme.Type});
            }
        }

        private void PreviousPage()
        {
            // An empty list clears the errors the wizard shows.
            Messenger.Send(new FTLWizardErrorMessages {Messages = new List<string>()});
            Messenger.Send(new FTLWizardPageChange {CanGoToNextPage = false});
        }

        /// <summary>
        /// Nothing is stored until every entry is valid. The chosen place is added through the
        /// location service, which makes it the viewing location.
        /// </summary>
        private void NextPage()
        {
            var messages = new List<string>();
            int year;
            if (SelectedLocation == null)
            {
                messages.Add("Please search for and select your default location.");
            }
            if (!int.TryParse(YearOfBirth, out year) || year < 1900 || year > DateTime.Now.Year)
            {
                messages.Add("Please enter your year of birth, e.g. 1980.");
            }

            Messenger.Send(new FTLWizardErrorMessages {Messages = messages});
            if (messages.Count > 0)
            {
                return;
            }

            AppServices.Locations.AddLocation(SelectedLocation);
            AppServices.Settings.LocalSettings.UserProfile.UserGender = Gender;
            AppServices.Settings.LocalSettings.UserProfile.YearOfBirth = year;
            AppServices.Settings.SaveLocalSettings();

            Messenger.Send(new FTLWizardPageChange {CanGoToNextPage = true});
        }
    }
}
