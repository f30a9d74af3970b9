/*
 * Shows one third-party product offer in the wizard and lets the user opt in or out. The page is
 * built with a Product, and the view model's Load takes its Product from DataParameter. The view
 * model then keeps the installer's InstallFtlProducts list in step with the IsProductSelected
 * check. Back clears wizard errors and Next moves on, both through FTLWizardPageChange messages.
 */
using System.Diagnostics;
using System.Windows.Navigation;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Offers;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard.ThirdPartyOffers
{
    public partial class ThirdPartyOffers : BaseUserControl
    {
        public ThirdPartyOffers()
        {
            InitializeComponent();
        }

        public ThirdPartyOffers(Product p)
            : this()
        {
            ViewModelParameter = p;
        }


        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link outside the app with the shell's default handler. Setting Handled
            // stops the hyperlink from navigating any further itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

    }

    public class ThirdPartyOffersViewModel : BaseViewModel
    {
        private bool isProductSelected;

        public Product CurrentProduct { get; set; }

        /// <summary>
        /// Every set, including the one in Load, calls AddRemoveProducts so the installer list
        /// matches the value.
        /// </summary>
        public bool IsProductSelected
        {
            get { return isProductSelected; }
            set
            {
                isProductSelected = value;
                RaisePropertyChanged("IsProductSelected");
                AddRemoveProducts();
            }
        }

        /// <summary>
        /// The optional link is enabled when its URL is non-empty. CurrentProduct must already be
        /// set by Load.
        /// </summary>
        public bool IsEnableMiscURL1Link
        {
            get
            {
                if (string.IsNullOrEmpty(CurrentProduct.MiscURL1))
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsEnableMiscURL2Link
        {
            get
            {
                if (string.IsNullOrEmpty(CurrentProduct.MiscURL2))
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsEnableMiscURL3Link
        {
            get
            {
                if (string.IsNullOrEmpty(CurrentProduct.MiscURL3))
                {
                    return false;
                }
                return true;
            }
        }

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

            // If DataParameter is not a Product, CurrentProduct becomes null.
            CurrentProduct = DataParameter as Product;
            // Restores the earlier choice. The value equals the product's current membership in
            // the list, so the AddRemoveProducts call it triggers changes nothing.
            IsProductSelected = AppServices.Installer.InstallFtlProducts.Contains(CurrentProduct);
        }

        private void PreviousPage()
        {
            // An empty message list clears any errors on screen before going back.
            var messages = new System.Collections.Generic.List<string>();
            Messenger.Send(new FTLWizardErrorMessages {Messages = messages});
            Messenger.Send(new FTLWizardPageChange {CanGoToNextPage = false});
        }

        private void NextPage()
        {
            Messenger.Send(new FTLWizardPageChange {CanGoToNextPage = true});
        }

        /// <summary>
        /// Adds only if absent and removes only if present, so repeated toggles never duplicate an
        /// entry. For example, checking twice adds the product once.
        /// </summary>
        private void AddRemoveProducts()
        {
            bool contains = AppServices.Installer.InstallFtlProducts.Contains(CurrentProduct);

            if (IsProductSelected)
            {
                if (contains)
                {
                    return;
                }
                AppServices.Installer.InstallFtlProducts.Add(CurrentProduct);
                return;
            }
            if (!IsProductSelected)
            {
                if (contains)
                {
                    AppServices.Installer.InstallFtlProducts.Remove(CurrentProduct);
                }
            }
        }
    }
}
