using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SELREFEN.Win7.UI.Controls.Notifications;

namespace SELREFEN.Win7.UI.Windows.Notification
{
    /// <summary>
    /// A popup above the tray for one notification. It closes itself after a while; however it
    /// closes, notifyClosed is called once, so the notification service can show the next one.
    /// </summary>
    public partial class NotifyWindow : Window
    {
        private readonly Models.Notifications.Notification info;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };

        public NotifyWindow(Models.Notifications.Notification info, Action notifyClosed)
        {
            InitializeComponent();
            this.info = info;

            TitleText.Text = info.Title;
            MessageText.Text = info.Text;
            DescriptionText.Text = info.Description;
            try
            {
                IconImage.Source = new BitmapImage(new Uri(info.IconPath, UriKind.RelativeOrAbsolute));
            }
            catch
            {
                // An icon path that names no image leaves the popup without one.
            }

            if (info.IsAlertMode)
            {
                Background = NotificationsViewModel.GetIconColor(info.Severity);
                Foreground = Brushes.White;
            }

            Loaded += (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                Left = area.Right - ActualWidth;
                Top = area.Bottom - ActualHeight;
                timer.Start();
            };
            timer.Tick += (s, e) => Close();
            Closed += (s, e) =>
            {
                timer.Stop();
                if (notifyClosed != null)
                {
                    notifyClosed();
                }
            };
        }

        private void NotifyClicked(object sender, MouseButtonEventArgs e)
        {
            if (info.OnNotifyClicked != null)
            {
                info.OnNotifyClicked();
            }
            Close();
        }

        private void CloseClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
