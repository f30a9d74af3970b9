/*
 * Summary is the wizard page that shows the choices made so far. SummaryViewModel reads each value
 * from AppServices settings, locations and the installer on every get, with no caching. It also
 * offers back and next commands that send FTLWizardPageChange messages to the wizard.
 */
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Offers;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard.Summary
{
    public partial class Summary : BaseUserControl
    {
        public Summary()
        {
            InitializeComponent();
        }
    }

    internal class SummaryViewModel : BaseViewModel
    {
        /// <summary>
        /// Shown as the text Yes or No rather than as a bool.
        /// </summary>
        public string IsEulaAccepted
        {
            get
            {
                return AppServices.Settings.LocalSettings.IsEULAAccepted
                           ? "Yes"
                           : "No";
            }
        }

        public string DefaultLocation
        {
            get { return AppServices.Locations.CurrentViewLocation.FormattedName; }
        }

        public string Gender
        {
            get { return AppServices.Settings.LocalSettings.UserProfile.UserGender.ToString(); }
        }

        public int BirthYear
        {
            get { return AppServices.Settings.LocalSettings.UserProfile.YearOfBirth; }
        }

        public string ThemeType
        {
            get { return AppServices.Settings.LocalSettings.BkgThemeType.ToString(); }
        }

        /// <summary>
        /// True when the installer's list of chosen third-party products is empty.
        /// </summary>
        public bool IsNoOffersSelected
        {
            get
            {
                if (AppServices.Installer.InstallFtlProducts.Count == 0)
                {
                    return true;
                }
                return false;
            }
        }

        public ProductCollection EvaluatedOffers { get; set; }

        /// <summary>
        /// Each read creates a new RelayCommand.
        /// </summary>
        public RelayCommand LoadPreviousPage
        {
            get { return new RelayCommand(PreviousPage); }
        }

        public RelayCommand LoadNextPage
        {
            get { return new RelayCommand(NextPage); }
        }

        public override void Load()
        {
            base.Load();
        }

        private void PreviousPage()
        {
            Messenger.Send(new FTLWizardPageChange {CanGoToNextPage = false});
        }

        /// <summary>
        /// The page change is sent first. Then the completed flag is saved and, only when at least
        /// one product was chosen, the third-party install starts.
        /// </summary>
        private void NextPage()
        {
            Messenger.Send(new FTLWizardPageChange {CanGoToNextPage = true});

            AppServices.Settings.LocalSettings.IsFTLWizardCompleted = true;
            AppServices.Settings.SaveLocalSettings();
            
            if (AppServices.Installer.InstallFtlProducts.Count > 0)
            {
                AppServices.Installer.BeginFtlThirdPartyProdInstall();
            }

        }
    }
}
