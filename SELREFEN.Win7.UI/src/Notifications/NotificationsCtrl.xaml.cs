namespace SELREFEN.Win7.UI.Controls.Notifications
{
    /// <summary>
    /// The alerts banner of the viewed place.
    /// </summary>
    public partial class NotificationsCtrl : BaseUserControl
    {
        public NotificationsCtrl()
        {
            InitializeComponent();
        }
    }
}
