/*
 * Shows the end-user agreement text, which the constructor starts loading asynchronously from the
 * settings provider.
 */
using SELREFEN.Win7.Services.Settings;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard.EULA
{
    /// <summary>
    /// Interaction logic for EULA.xaml
    /// </summary>
    public partial class EULA : BaseUserControl
    {
        public EULA()
        {
            InitializeComponent();
            LoadEULAPolicy();
        }

        public async void LoadEULAPolicy()
        {
            var provider = new SettingsProvider();
            string policyString = await provider.GetEulaString();
            // Byte order mark characters are stripped; if nothing remains, the control's existing
            // content is left as is.
            policyString = policyString.Replace("\ufeff", string.Empty);
            if (!string.IsNullOrEmpty(policyString))
            {
                EULAPolicy.SelectAll();
                EULAPolicy.Selection.Text = policyString;
            }
        }
    }
}
