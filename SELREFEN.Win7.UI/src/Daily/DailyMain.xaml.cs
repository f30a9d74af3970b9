/*
 * Shows two pages of daily items and flips between them with storyboards, enabling only the button
 * that leads to the page not being shown.
 */
using System.Windows;

namespace SELREFEN.Win7.UI.Controls.Daily
{
    public partial class DailyMain : BaseUserControl
    {
        public DailyMain()
        {
            InitializeComponent();

            Loaded += DailyMainLoaded;

            // Page one is shown first, so only Next starts enabled.
            GoPrevious.IsEnabled = false;
            GoNext.IsEnabled = true;
        }

        void DailyMainLoaded(object sender, RoutedEventArgs e)
        {
            DailyViewModel vm = DataContext as DailyViewModel;
            if (vm == null)
                return;

            // The lists are bound on Loaded, once DataContext holds a DailyViewModel; with any
            // other context both stay unset.
            PgOne.ItemsSource = vm.PageOneItems;
            PgTwo.ItemsSource = vm.PageTwoItems;
        }

        void PreviousClicked(object sender, RoutedEventArgs e)
        {
            ShowPgOne.Storyboard.Begin(this);
            GoPrevious.IsEnabled = false;
            GoNext.IsEnabled = true;
        }

        void NextClicked(object sender, RoutedEventArgs e)
        {
            ShowPgTwo.Storyboard.Begin(this);
            GoPrevious.IsEnabled = true;
            GoNext.IsEnabled = false;
        }
    }
}
