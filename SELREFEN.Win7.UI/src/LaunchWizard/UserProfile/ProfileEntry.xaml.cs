namespace SELREFEN.Win7.UI.Controls.LaunchWizard.UserProfile
{
    public partial class ProfileEntry : BaseUserControl
    {
        /// <summary>
        /// The wizard's profile page; everything it does is in ProfileEntryViewModel.
        /// </summary>
        public ProfileEntry()
        {
            InitializeComponent();
        }
    }
}
