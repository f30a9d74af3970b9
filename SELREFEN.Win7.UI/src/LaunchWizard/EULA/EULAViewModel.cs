/*
 * Backs the agreement page: Load reads the stored acceptance, and the LoadNextPage command saves
 * the current choice, then tells the launch wizard it may advance.
 */
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard.EULA
{
    public class EULAViewModel : BaseViewModel
    {
        private bool isEULAAccepted;

        /// <summary>
        /// IsEULAAccepted.
        /// </summary>
        public bool IsEULAAccepted
        {
            get { return isEULAAccepted; }
            set
            {
                isEULAAccepted = value;
                RaisePropertyChanged("IsEULAAccepted");
            }
        }

        /// <summary>
        /// Life Cycle event.
        /// </summary>
        public override void Load()
        {
            base.Load();
            IsEULAAccepted = AppServices.Settings.LocalSettings.IsEULAAccepted;
        }

        /// <summary>
        /// Command to go to next page.
        /// </summary>
        public RelayCommand LoadNextPage
        {
            get
            {
                // A new command is built on every read.
                return new RelayCommand(NextPage);
            }
        }

        /// <summary>
        /// Method to move to next page.
        /// </summary>
        private void NextPage()
        {
            // The checkbox value is written back and persisted before the wizard moves on.
            AppServices.Settings.LocalSettings.IsEULAAccepted = IsEULAAccepted;
            AppServices.Settings.SaveLocalSettings();
            // The page change is sent with CanGoToNextPage true whether or not the box is checked;
            // only the agree beacon depends on acceptance.
            Messenger.Send<FTLWizardPageChange>(new FTLWizardPageChange { CanGoToNextPage = true });
            if (IsEULAAccepted)
            {
                AppServices.Metrics.SendBeacon(BeaconType.EulaAgree);
            }
        }
    }
}
