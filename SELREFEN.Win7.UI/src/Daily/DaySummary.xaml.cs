using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Behaviors;
using SELREFEN.Win7.Services;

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
