/*
 * Code-behind for the app settings page; it only loads its XAML layout.
 */
namespace SELREFEN.Win7.UI.Controls.Settings.AppSettings
{
    public partial class AppSettings : BaseUserControl
    {
        public AppSettings()
        {
            this.InitializeComponent();
        }
    }
}
