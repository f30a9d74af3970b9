namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    using SELREFEN.Win7.Models;
    using SELREFEN.Win7.Models.Weather;
    using SELREFEN.Win7.Services;

    /// <summary>
    /// Interaction logic for BeautyTips.xaml
    /// </summary>
    /// 
    public partial class BeautyTips : BaseUserControl
    {
        #region Constructor and Destructor

        /// <summary>
        /// Holds no logic beyond loading its XAML. The tip paging state and commands live in
        /// BeautyTipsViewModel.
        /// </summary>
        public BeautyTips()
        {
            this.InitializeComponent();  
        }

        
        #endregion Constructor and Destructor
    }
}
