namespace SELREFEN.Win7.UI.Controls.Upgrade
{
    /// <summary>
    /// The full-screen upgrade page; its DataParameter tells whether the user may put the upgrade
    /// off.
    /// </summary>
    public partial class UpgradeCtrl : BaseUserControl
    {
        public UpgradeCtrl()
        {
            InitializeComponent();
        }
    }
}
