namespace SELREFEN.Win7.UI.Controls.NoConnection
{
    /// <summary>
    /// The full-screen page shown while there is no connection; the App leaves it when the
    /// connection returns.
    /// </summary>
    public partial class NoInternet : BaseUserControl
    {
        public NoInternet()
        {
            InitializeComponent();
        }
    }
}
