/*
 * Runs an accordion of daily items. Clicking one summary broadcasts that item's position and state
 * over a static event, and every loaded item then animates itself to summary, detail or hidden.
 * The clicked item toggles between summary and detail, while the others fall back to summary. The
 * exceptions are that item 0 hides when item 4 opens, and item 5 hides when item 9 opens. Opening
 * a detail also sends a metrics beacon and, once its animation ends, a banner refresh message.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Daily
{
    public partial class DailyItem : BaseUserControl
    {
        public enum DailyItemState
        {
            Summary,
            Detail,
            Hiden
        }
        //Private Vars
        DailyItemState state;
        public static event Action<int, DailyItemState> Expanding;

        //Constructor
        public DailyItem()
        {
            InitializeComponent();

            Loaded +=DailyItemLoaded;
            Unloaded +=DailyItemUnloaded;
        }

        //Event
        void DailyItemUnloaded(object sender, RoutedEventArgs e)
        {
            Expanding -= DailyItemExpanding;
        }

        void DailyItemLoaded(object sender, RoutedEventArgs e)
        {
            Expanding += DailyItemExpanding;
        }

        void DailyItemExpanding(int selectedPos, DailyItemState selectedState)
        {
            DailyViewModelItem vmi = DataContext as DailyViewModelItem;
            if (vmi == null)
                return;

            int pos = vmi.Position;

            if (pos == selectedPos)
            {
                // Any state other than Summary, including hidden, goes back to summary.
                if (state == DailyItemState.Summary)
                {
                    ShowDetail();
                }
                else
                    ShowSummary();
            }
            else
            {
                // Positions outside 0 to 9 match no case and leave this item unchanged.
                switch (selectedPos)
                {
                    case 4:
                        // selectedState is the clicked item's state before the click, so Summary
                        // means item 4 is opening; when item 4 closes, item 0 comes back as a
                        // summary.
                        if (pos == 0 && selectedState == DailyItemState.Summary)
                            Hide();
                        else
                            ShowSummary();
                        break;
                    case 9:
                        if (pos == 5 && selectedState == DailyItemState.Summary)
                            Hide();
                        else
                            ShowSummary();
                        break;
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        ShowSummary();
                        break;
                }
            }
        }

        void ShowSummary()
        {
            ExpandSummary.Storyboard.Begin(this);
            state = DailyItemState.Summary;
        }

        void ShowDetail()
        {
            AppServices.Metrics.SendBeacon(BeaconType.DailyDetails);
            // Hooked for each expansion and unhooked in the handler, so each completed expansion
            // sends exactly one refresh message.
            ExpandDetail.Storyboard.Completed += ExpandDetailCompleted;
            ExpandDetail.Storyboard.Begin(this);
            state = DailyItemState.Detail;
        }

        void ExpandDetailCompleted(object sender, EventArgs e)
        {
            ExpandDetail.Storyboard.Completed -= ExpandDetailCompleted;
            Messenger.Send(new RefreshBannerAd());
        }

        void Hide()
        {
            HideItem.Storyboard.Begin(this);
            state = DailyItemState.Hiden;
        }

        void SummaryClicked(object sender, RoutedEventArgs e)
        {
            DailyViewModelItem vmi = DataContext as DailyViewModelItem;
            if (vmi == null)
                return;
            // The event is null while no item is loaded.
            if (Expanding != null)
                Expanding(vmi.Position, state);
        }

        void SummaryMouseEnter(object sender, MouseEventArgs e)
        {
            Shader.Visibility = Visibility.Visible;
        }

        void SummaryMouseLeave(object sender, MouseEventArgs e)
        {
            Shader.Visibility = Visibility.Collapsed;
        }
    }
}
