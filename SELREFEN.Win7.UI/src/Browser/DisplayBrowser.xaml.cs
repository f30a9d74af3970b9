namespace SELREFEN.Win7.UI.Controls.Browser
{
    /// <summary>
    /// A full-screen page showing the web address given as its DataParameter.
    /// </summary>
    public partial class DisplayBrowser : BaseUserControl
    {
        public DisplayBrowser()
        {
            InitializeComponent();
            ((BaseBrowserViewModel)ViewModel).BrowserContext = Browser;
        }
    }
}
