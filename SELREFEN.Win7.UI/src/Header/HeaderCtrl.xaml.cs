/*
 * Turns header clicks into messenger messages. The arrows step to the next or previous location
 * and request a banner ad refresh, while the locations button opens the location selector.
 */
using System.Windows;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Locations;
namespace SELREFEN.Win7.UI.Controls.Header
{
    /// <summary>
    /// Interaction logic for HeaderCtrl.xaml
    /// </summary>
	public partial class HeaderCtrl : BaseUserControl
    {
		public HeaderCtrl()
        {
            InitializeComponent();
        }

		private void RightNavClicked(object sender, RoutedEventArgs e)
		{
			// Both arrows send the same ad refresh after their location message.
			Messenger.Send(new NextLocation());
			Messenger.Send(new RefreshBannerAd());
		}

		private void LeftNavClicked(object sender, RoutedEventArgs e)
		{
			Messenger.Send(new PreviousLocation());
			Messenger.Send(new RefreshBannerAd());
		}	

		/// <summary>
		/// Opens the location selector over the page.
		/// </summary>
		private void LocationsClicked(object sender, RoutedEventArgs e)
		{
			Messenger.Send(new ChangeMainWindow { ControlType = typeof(LocationSelector), IsOverlay = true });
		}
    }
}
