/*
 * Shows the progress of background theme downloads reported by BackgrndDownloadStatus messages.
 * The control subscribes through Messenger on Loaded and unsubscribes on Unloaded. Each message is
 * stored under its Guid, so only the newest status of each download is kept, and the display then
 * shows the first stored entry. When that entry is complete or has failed it is removed and the
 * next entry is shown. When none remain, the status text, bar and percentage are collapsed and
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.ProgressBar
{
    /// <summary>
    /// Interaction logic for DwnldThemeProgressBar.xaml
    /// </summary>
    public partial class DwnldThemeProgressBar : BaseUserControl
    {
        /// <summary>
        /// Latest status per download, keyed by message Guid; an entry leaves only when
        /// ShowProgress finds it finished or failed.
        /// </summary>
        private Dictionary<string, BackgrndDownloadStatus> themeDownldStatus;
        /// <summary>
        /// Constructor.
        /// </summary>
        public DwnldThemeProgressBar()
        {
            this.InitializeComponent();
            this.themeDownldStatus = new Dictionary<string, BackgrndDownloadStatus>();
            this.Loaded += new RoutedEventHandler(ProgressBarLoaded);
            this.Unloaded += new RoutedEventHandler(ProgressBarUnloaded);
        }

        /// <summary>
        /// Event for UnRegister the Progressbar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgressBarUnloaded(object sender, RoutedEventArgs e)
        {
            // Unregister Progress update
            Messenger.UnRegister<BackgrndDownloadStatus>(OnProgressUpdated);
        }

        /// <summary>
        /// Register the event for Progress.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgressBarLoaded(object sender, RoutedEventArgs e)
        {
            // Register Progress update
            Messenger.Register<BackgrndDownloadStatus>(OnProgressUpdated);
        }

        /// <summary>
        /// OnProgress Updated event to increment the progress bar.
        /// </summary>
        /// <param name="msg"></param>
        private void OnProgressUpdated(BackgrndDownloadStatus msg)
        {
            // A later message with the same Guid overwrites the earlier one rather than adding a
            // second entry.
            if (this.themeDownldStatus.ContainsKey(msg.Guid))
                this.themeDownldStatus[msg.Guid] = msg;
            else
                this.themeDownldStatus.Add(msg.Guid, msg);
            // After the add or replace above the count is at least one, so ShowProgress runs for
            // every message.
            if (this.themeDownldStatus.Count() > 0)
                this.ShowProgress();
        }

        /// <summary>
        /// To Show the Progress.
        /// </summary>
        private void ShowProgress()
        {
            this.Status.Visibility = Visibility.Visible;
            this.Progress.Visibility = Visibility.Visible;
            this.Percentage.Visibility = Visibility.Visible;
            // Only the first entry in enumeration order is displayed; other downloads wait until
            // it has been removed.
            var downloadStatus = this.themeDownldStatus.First().Value;

            this.Status.Text = downloadStatus.StatusMessage;
            this.Progress.Minimum = 0;
            this.Progress.Maximum = downloadStatus.TotalDownloadRequests;
            this.Progress.Value = downloadStatus.DownloadRequestsCompleted;
            // Both operands are cast to double, so the division is not an integer division; for
            // example, 3 of 8 requests gives 0.375, shown as "38 %".
            var value = (double)(downloadStatus.DownloadRequestsCompleted) / (double)(downloadStatus.TotalDownloadRequests);
            Percentage.Text = Math.Round((value) * 100, 0) + " %";
            // A download counts as finished when every request has completed or when its failed
            // flag is set.
            if (downloadStatus.TotalDownloadRequests == downloadStatus.DownloadRequestsCompleted || downloadStatus.DownloadFailed)
            {
                // Removing the shown entry and calling again displays the next download at once;
                // the call repeats only while the newly shown entry is also finished, so each
                // round removes one entry.
                this.themeDownldStatus.Remove(this.themeDownldStatus.First().Key);
                if (this.themeDownldStatus.Count() > 0)
                    this.ShowProgress();
                else
                {
                    // With nothing left to track, the parts are hidden and the bar is reset so the
                    // next download starts from a clean state.
                    this.Status.Visibility = Visibility.Collapsed;
                    this.Progress.Visibility = Visibility.Collapsed;
                    this.Percentage.Visibility = Visibility.Collapsed;
                    this.Status.Text = string.Empty;
                    this.Progress.Minimum = 0;
                    this.Progress.Maximum = 0;
                    this.Progress.Value = 0;
                }
            }
        }
    }
}
