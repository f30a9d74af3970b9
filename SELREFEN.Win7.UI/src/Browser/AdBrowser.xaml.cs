namespace SELREFEN.Win7.UI.Controls.Browser
{
    /// <summary>
    /// The banner ad beside the pages. The ad page's script reaches AdInterOp to resize it.
    /// </summary>
    public partial class AdBrowser : BaseUserControl
    {
        public AdBrowser()
        {
            InitializeComponent();
            Browser.ObjectForScripting = new AdInterOp(Browser, this);
            ((BaseBrowserViewModel)ViewModel).BrowserContext = Browser;
        }
    }
}
