/*
 * Code-behind for the beauty tips view. The constructor only loads the XAML component, and nothing
 * else runs here.
 */
namespace SELREFEN.Win7.UI.Controls.Seasonal.Beauty
{
    /// <summary>
    /// Interaction logic for BeautyTips.xaml
    /// </summary>
    /// 
    public partial class BeautyTips : BaseUserControl
    {
        #region Constructor and Destructor

        public BeautyTips()
        {
            this.InitializeComponent();  
        }

        
        #endregion Constructor and Destructor
    }
}
