namespace SELREFEN.Win7.UI.Controls.Daily
{
	/// <summary>
	/// Interaction logic for DaySummary.xaml
	/// </summary>
	public partial class DaySummary : BaseUserControl
	{
		/// <summary>
		/// Loads the layout from DaySummary.xaml. The class adds no behaviour of its own.
		/// </summary>
		public DaySummary()
		{
			InitializeComponent();
		}
	}
}
