namespace SELREFEN.Win7.UI.Controls.LaunchWizard
{
    /// <summary>
    /// Interaction logic for FTLErrorMessages.xaml
    /// </summary>
    public partial class FTLErrorMessages
    {
        /// <summary>
        /// Only loads the XAML; it holds no state or logic.
        /// </summary>
        public FTLErrorMessages()
        {
            InitializeComponent();
        }
    }
}
