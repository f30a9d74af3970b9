/*
 * Code-behind for the day detail control; it only loads its markup.
 */
namespace SELREFEN.Win7.UI.Controls.Daily
{
	public partial class DayDetail : BaseUserControl
	{
		public DayDetail()
		{
			InitializeComponent();
		}	
	}
}
