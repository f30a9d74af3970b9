/*
 * A location search overlay. While it is shown, it hides the browser display through the messenger
 * and focuses the search box; on unload it shows the browser again. Each text change restarts a
 * 500 ms timer, so the tick passes the text to LocationSelectorViewModel only after typing pauses.
 * Mouse handlers close the overlay by sending RemoveDisplayOverlay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Locations
{
    public partial class LocationSelector
    {
        /// <summary>
        /// The Tick handler is attached on Loaded and detached on Unloaded, so each load and unload
        /// pair leaves no extra handler behind.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public LocationSelector()
        {
            InitializeComponent();
            Loaded += LocationSelectorLoaded;
            Unloaded+=LocationSelectorUnloaded;

        }

        
        private void LocationSelectorUnloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            timer.Tick -= TimerTick;
            Messenger.Send(new BrowserDisplay { IsVisible = true });
        }

        private void LocationSelectorLoaded(object sender, RoutedEventArgs e)
        {
            Messenger.Send(new BrowserDisplay {IsVisible = false});
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += TimerTick;
            SearchBox.Focus();
        }

        /// <summary>
        /// Stops the timer before one search so it does not repeat until the text changes again.
        /// </summary>
        private async void TimerTick(object sender, EventArgs e)
        {
            var vm = ViewModel as LocationSelectorViewModel;
            if (vm == null) return;
            if (TryChangeProdMode(SearchBox.Text))
            {
                timer.Stop();
                return;
            }
            timer.Stop();
            await vm.SearchLocations(SearchBox.Text);
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Stopping and then starting resets the countdown, so each keystroke pushes the search
            // 500 ms later.
            timer.Stop();
            timer.Start();
        }

        private void ClearClicked(object sender, RoutedEventArgs e)
        {
            SearchBox.Text = string.Empty;
            SearchBox.Focus();
        }

        private void CloseSelector(object sender, MouseButtonEventArgs e)
        {
            Messenger.Send(new RemoveDisplayOverlay());
        }

        private void SuppressClose(object sender, MouseButtonEventArgs e)
        {
            // Marking the event as handled stops it from routing further, so handlers on elements
            // above this one, such as a close handler, do not run.
            e.Handled = true;
        }

        private bool TryChangeProdMode(string searchText)
        {
            // If the lowercased text equals a fixed value, the server settings are refreshed with
            // production mode flipped, and the caller then skips the search.
            if (searchText.ToLower() != "foobar678!!") return false;
            AppServices.Settings.RefreshServerSettings(!AppServices.Settings.LocalSettings.IsProductionMode);
            return true;
        }

    }
}
