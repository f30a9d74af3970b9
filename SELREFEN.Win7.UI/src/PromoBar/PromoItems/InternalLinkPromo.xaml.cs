/*
 * Turns a click on an internal link promo into navigation inside the app. The click handler reads
 * the promo model bound as DataContext and switches on its TabToOpen. Each case sends one
 * ChangeMainWindow message naming the target control type and its layout flags, then selects the
 * matching nav bar button by key. After the switch, a RefreshBannerAd message is sent. The control
 * keeps no state of its own: input comes from the DataContext, and output goes through the
 * Messenger and SilverToggleButton.
 */
using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Daily;
using SELREFEN.Win7.UI.Controls.Hourly;
using SELREFEN.Win7.UI.Controls.Buttons;
using SELREFEN.Win7.UI.Controls.Now;
using SELREFEN.Win7.UI.Controls.Seasonal;

namespace SELREFEN.Win7.UI.Controls.PromoBar.PromoItems
{
    /// <summary>
    /// Interaction logic for InternalLinkPromo.xaml
    /// </summary>
    public partial class InternalLinkPromo : UserControl
    {
        public InternalLinkPromo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Navigation here bypasses the nav bar, so each case also selects the matching nav button
        /// to keep the highlight in step with the view.
        /// </summary>
        private void PromoClicked(object sender, RoutedEventArgs e)
        {
            // The fully qualified name is needed because, inside this class, a bare
            // InternalLinkPromo would mean this control rather than the promo model.
            var promo = this.DataContext as SELREFEN.Win7.Models.Promos.InternalLinkPromo;
            // A DataContext that is missing or of another type ends the click here, before any
            // message is sent, so the banner ad is not refreshed either.
            if (promo == null)
                return;
            // A TabToOpen matching no case changes no view, but the banner ad refresh below is
            // still sent.
            switch (promo.TabToOpen)
            {
                // Daily, Hourly and Map share one layout: full screen with header, body and footer
                // hidden. Only the control type and the nav key differ between them.
                case Models.Promos.InternalLinks.Daily:
                    Messenger.Send<ChangeMainWindow>(new ChangeMainWindow()
                                                                             {
                                                                                 ControlType = typeof(DailyMain),
                                                                                 ShowBody = false,
                                                                                 IsFullScreen = true,
                                                                                 ShowHeader = false,
                                                                                 ShowFooter = false
                                                                             });
                    // Passes the DAILY key with the NAVBAR group. Every case uses that same group,
                    // so only the nav bar selection moves.
                    SilverToggleButton.ChangeSelection("DAILY", "NAVBAR");
                    break;
                case Models.Promos.InternalLinks.Hourly:
                    // Same full-screen layout as Daily, with HourlyMain as the target control.
                    Messenger.Send<ChangeMainWindow>(new ChangeMainWindow()
                                                                             {
                                                                                 ControlType = typeof(HourlyMain),
                                                                                 ShowBody = false,
                                                                                 IsFullScreen = true,
                                                                                 ShowHeader = false,
                                                                                 ShowFooter = false
                                                                             });
                    // Keeps the HOURLY nav button highlighted to match the hourly view just
                    // opened.
                    SilverToggleButton.ChangeSelection("HOURLY", "NAVBAR");
                    break;
                // The Map link opens NowCtrl and selects NOW, not the maps view.
                case Models.Promos.InternalLinks.Map:
                    // Same full-screen layout again, with NowCtrl as the control shown.
                    Messenger.Send<ChangeMainWindow>(new ChangeMainWindow()
                                                                                 {
                                                                                     ControlType = typeof (NowCtrl),
                                                                                     ShowBody = false,
                                                                                     IsFullScreen = true,
                                                                                     ShowHeader = false,
                                                                                     ShowFooter = false
                                                                                 });
                    SilverToggleButton.ChangeSelection("NOW", "NAVBAR");
                    break;
                // Seasonal is the only target that keeps the header, body and footer and does not
                // go full screen.
                case Models.Promos.InternalLinks.Seasonal:
                    // Leaving ShowBody on and IsFullScreen off puts SeasonalMain inside the normal
                    // window frame, unlike the other cases.
                    Messenger.Send<ChangeMainWindow>(new ChangeMainWindow()
                                                                             {
                                                                                 ControlType = typeof(SeasonalMain),
                                                                                 ShowBody = true,
                                                                                 IsFullScreen = false,
                                                                                 ShowHeader = true,
                                                                                 ShowFooter = true
                                                                             });
                    // The SEASONAL key is selected in the NAVBAR group, just as the other cases
                    // select theirs.
                    SilverToggleButton.ChangeSelection("SEASONAL", "NAVBAR");
                    // Each break leads straight to the banner ad refresh after the switch.
                    break;
            }
            // Sent after every click so the banner ad refreshes along with the new view.
            Messenger.Send<RefreshBannerAd>(new RefreshBannerAd());
        }

    }
}
