#region

using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Behaviors;
using Location = SELREFEN.Win7.Models.Location.Location;

#endregion

namespace SELREFEN.Win7.UI.Controls.Daily
{
	public partial class DayDetail : BaseUserControl
	{
		/// <summary>
		/// Loads the layout from DayDetail.xaml. The class adds no behaviour of its own.
		/// </summary>
		public DayDetail()
		{
			InitializeComponent();
		}	
	}
}
