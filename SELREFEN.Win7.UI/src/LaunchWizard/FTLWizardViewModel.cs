/*
 * Drives the first-launch wizard as an index into an ordered list of page types. Load registers
 * for page-change and error messages, builds the list, and sends an FTLWizardPage message for the
 * page at pageIndex, which the FTLWizard host turns into a control. Each page then sends
 * FTLWizardPageChange to move forward or back. Moving past the last page saves settings, switches
 * the main window and announces app start. The Is...Page flags track which page type is showing so
 * bindings can follow it.
 */
using System;
using System.Collections.ObjectModel;
using SELREFEN.Win7.Models.Backgrounds;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Offers;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.LaunchWizard.UserProfile;
using SELREFEN.Win7.UI.Controls.Now;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard
{
    public class FTLWizardViewModel : BaseViewModel
    {
        /// <summary>
        /// EnableSelectedPage sets exactly one of these page flags to true when the page type is
        /// one it recognises.
        /// </summary>
        private bool isEulaPage;
        private bool isProfilePage;
        private bool isSummaryPage;
        private bool isThirdPartyOffersPage;

        /// <summary>
        /// Position in Pages. It starts at 0, so the first page shown is the first one added.
        /// </summary>
        private int pageIndex;
        private ObservableCollection<ValidationErrors> validationErrors;

        public FTLWizardViewModel()
        {
            Pages = new Collection<WizardPageInfo>();
            ValidationErrors = new ObservableCollection<ValidationErrors>();
        }

        public ProductCollection EvaluatedOffers { get; set; }
        public bool ShowThirdPartyOfferPage { get; set; }

        public bool IsEulaPage
        {
            get { return isEulaPage; }
            set
            {
                isEulaPage = value;
                RaisePropertyChanged("IsEulaPage");
            }
        }

        public bool IsProfilePage
        {
            get { return isProfilePage; }
            set
            {
                isProfilePage = value;
                RaisePropertyChanged("IsProfilePage");
            }
        }

        public bool IsThirdPartyOffersPage
        {
            get { return isThirdPartyOffersPage; }
            set
            {
                isThirdPartyOffersPage = value;
                RaisePropertyChanged("IsThirdPartyOffersPage");
            }
        }

        public bool IsSummaryPage
        {
            get { return isSummaryPage; }
            set
            {
                isSummaryPage = value;
                RaisePropertyChanged("IsSummaryPage");
            }
        }

        public Collection<WizardPageInfo> Pages { get; set; }

        public ObservableCollection<ValidationErrors> ValidationErrors
        {
            get { return validationErrors; }
            set
            {
                validationErrors = value;
                RaisePropertyChanged("ValidationErrors");
            }
        }

        public override void Load()
        {
            base.Load();

            Messenger.Register<FTLWizardPageChange>(OnPageChange);
            Messenger.Register<FTLWizardErrorMessages>(OnErrorMessage);

            CreatePages();

            // Handlers are registered and Pages is filled before this line, because
            // Pages[pageIndex] needs the list and a page can send messages as soon as it is built.
            Messenger.Send(new FTLWizardPage {ControlType = Pages[pageIndex].PageType});

            EnableSelectedPage();
        }

        public override void UnLoad()
        {
            base.UnLoad();

            Messenger.UnRegister<FTLWizardPageChange>(OnPageChange);
            Messenger.UnRegister<FTLWizardErrorMessages>(OnErrorMessage);
        }

        /// <summary>
        /// The order of the additions is the order the user steps through. With these two pages,
        /// the wizard finishes when Next is pressed on the profile page.
        /// </summary>
        private void CreatePages()
        {
            Pages.Add(new WizardPageInfo {PageType = typeof (EULA.EULA)});

            
            Pages.Add(new WizardPageInfo {PageType = typeof (ProfileEntry)});
        }

        /// <summary>
        /// Compares the current page type with each known type in turn. If none matches, the flags
        /// keep their previous values.
        /// </summary>
        private void EnableSelectedPage()
        {
            if (Pages[pageIndex].PageType == typeof (EULA.EULA))
            {
                IsEulaPage = true;
                IsProfilePage = false;
                IsThirdPartyOffersPage = false;
                IsSummaryPage = false;
            }

            if (Pages[pageIndex].PageType == typeof (ProfileEntry))
            {
                IsEulaPage = false;
                IsProfilePage = true;
                IsThirdPartyOffersPage = false;
                IsSummaryPage = false;
            }

            if (Pages[pageIndex].PageType == typeof (ThirdPartyOffers.ThirdPartyOffers))
            {
                IsEulaPage = false;
                IsProfilePage = false;
                IsThirdPartyOffersPage = true;
                IsSummaryPage = false;
            }

            if (Pages[pageIndex].PageType == typeof (Summary.Summary))
            {
                IsEulaPage = false;
                IsProfilePage = false;
                IsThirdPartyOffersPage = false;
                IsSummaryPage = true;
            }
        }


        private void OnPageChange(FTLWizardPageChange msg)
        {
            //Increments and decrements the pageIndex depending on 
            //whether the user clicks the 'next' or 'back' buttons
            if (msg.CanGoToNextPage)
            {
                pageIndex++;
            }
            else
            {
                pageIndex--;
            }

            // Caps the index at Pages.Count so any move past the end counts as completion. With
            // two pages, index 1 plus Next gives 2, which equals Count.
            if (pageIndex > Pages.Count - 1)
            {
                pageIndex = Pages.Count;
            }

            //If true then the wizard is complete, so kick off the app
            if (pageIndex == Pages.Count)
            {
                // A Classic background is replaced with AbstractSmoke and saved before the app
                // starts.
                if (AppServices.Settings.LocalSettings.BkgThemeType == ThemeType.Classic)
                {
                    AppServices.Settings.LocalSettings.BkgThemeType = ThemeType.AbstractSmoke;
                    AppServices.Settings.SaveLocalSettings();
                }

                // The wizard records that it finished, as SummaryViewModel.NextPage does.
                AppServices.Settings.LocalSettings.IsFTLWizardCompleted = true;
                AppServices.Settings.SaveLocalSettings();

                // The main window switches to NowCtrl before AppInitialized is sent.
                Messenger.Send(new ChangeMainWindow
                                   {ControlType = typeof (NowCtrl), ShowBody = true, IsFullScreen = false, ShowHeader = false, ShowFooter = true});

                //This initializes the main app
                Messenger.Send(new AppInitialized());

                //No more wizard
                return;
            }

            else if (Pages[pageIndex].PageType == typeof (ThirdPartyOffers.ThirdPartyOffers))
            {
                // Only ThirdPartyOffers pages receive the page's Parameter, which the host passes
                // to the control's constructor.
                Messenger.Send(new FTLWizardPage {ControlType = Pages[pageIndex].PageType, DataParameter = Pages[pageIndex].Parameter});
            }
            else
            {
                Messenger.Send(new FTLWizardPage {ControlType = Pages[pageIndex].PageType});
            }

            EnableSelectedPage();
        }

        /// <summary>
        /// Replaces the list rather than adding to it. Because it is cleared first, an empty
        /// Messages list just clears the errors on screen.
        /// </summary>
        private void OnErrorMessage(FTLWizardErrorMessages msg)
        {
            ValidationErrors.Clear();
            foreach (string message in msg.Messages)
            {
                ValidationErrors.Add(new ValidationErrors {Messages = message});
            }
            
        }
    }

    /// <summary>
    /// Describes one wizard step: the control type to create and an optional constructor argument.
    /// </summary>
    public class WizardPageInfo
    {
        public Type PageType { get; set; }
        public object Parameter { get; set; }
    }

    /// <summary>
    /// Holds one validation message for display.
    /// </summary>
    public class ValidationErrors : BaseViewModel
    {
        public string Messages { get; set; }
    }
}
