namespace SELREFEN.Win7.UI.Controls.Settings.About
{
    public partial class About : BaseUserControl
    {
        /// <summary>
        /// Plain auto-properties, so setting them later does not notify bindings.
        /// </summary>
        public string CopyRight { get; set; }

        public string Company { get; set; }

        public About()
        {
            this.InitializeComponent();
        }
    }
}
