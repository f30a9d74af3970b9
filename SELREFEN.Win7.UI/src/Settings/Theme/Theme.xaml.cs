using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using SELREFEN.Win7.Models.Messages;
using AppServices = SELREFEN.Win7.Services.AppServices;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Helpers;

namespace SELREFEN.Win7.UI.Controls.Settings.Theme
{
    /// <summary>
    /// Interaction logic for Theme.xaml
    /// </summary>
    public partial class Theme : BaseUserControl
    {
        public Theme()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ignores cleared selections and items that are not BkgTheme. It also returns early when
        /// the stored theme type equals the view model's current selection. Otherwise it updates
        /// the selection and sends ChangeTheme with its type.
        /// </summary>
        private void ThemeListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            var newTheme = e.AddedItems[0] as Models.Backgrounds.BkgTheme;
            
            if (newTheme == null) return;

            var vm = (ThemeViewModel)this.DataContext;

            //if the selected theme is already the same as whats currently selected, no need to do anything
            if (AppServices.Settings.LocalSettings.BkgThemeType == vm.SelectedTheme.Type) return;

            AppServices.Metrics.SendBeacon(Models.Metrics.BeaconType.SelectedTheme, new Dictionary<string, string> { { "ThemeSelected", vm.SelectedTheme.Type.ToString() } });

            vm.SelectedTheme = newTheme;

            Messenger.Send(new ChangeTheme { NewTheme = vm.SelectedTheme.Type });
        }

        //we had to overwrite the ScrollViewer because of a bug that did not allow the mouse wheel to be scrolled
        //until you click on the scroll viewer
        private void ThemeListPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ListView lv = sender as ListView;
            
            if(lv == null)
                return;
            
            ScrollViewer scrollViewer = VisualTree.GetVisualChild<ScrollViewer>(lv);
            
            // A positive Delta scrolls up one line per event. Marking the event handled stops the
            // ListView from also scrolling by its own amount.
            if(e.Delta > 0)
                scrollViewer.LineUp();
            else
                scrollViewer.LineDown();
            
            e.Handled = true;
        }
    }
}
