/*
 * Code-behind for a two-page hourly strip: page one shows first, and Next and Previous run the
 * ShowPgTwo and ShowPgOne storyboards and swap which button is enabled, so exactly one is usable
 * at a time.
 */
using System.Windows;

namespace SELREFEN.Win7.UI.Controls.Hourly
{
    /// <summary>
    /// Interaction logic for HourlyMain.xaml
    /// </summary>
    public partial class HourlyMain
    {
        public HourlyMain()
        {
            InitializeComponent();

            PgOne.Loaded += PgOneLoaded;
            GoPrevious.IsEnabled = false;
            GoNext.IsEnabled = true;
        }

        private void PgOneLoaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as HourlyViewModel;
            // If the DataContext isn't an HourlyViewModel yet when page one loads, both lists stay
            // without items.
            if (vm == null)
            {
                return;
            }
            PgOne.ItemsSource = vm.PageOneItems;
            PgTwo.ItemsSource = vm.PageTwoItems;
        }

        private void NextClicked(object sender, RoutedEventArgs e)
        {
            ShowPgTwo.Storyboard.Begin(this);
            GoPrevious.IsEnabled = true;
            GoNext.IsEnabled = false;
        }

        private void PreviousClicked(object sender, RoutedEventArgs e)
        {
            ShowPgOne.Storyboard.Begin(this);
            GoPrevious.IsEnabled = false;
            GoNext.IsEnabled = true;
        }
    }
}
