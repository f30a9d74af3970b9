/*
 * Starts the WPF application, keeps one running instance through a named mutex, and, when another
 * instance already holds it, asks that instance over the socket service to open and then exits.
 * After startup, control moves through Messenger: the handlers registered in OnStartup decide
 * whether and where a MainWindow opens, whether an upgrade runs, and when to shut down. Network
 * change events are sent to the UI thread, where CheckNetworkAvailability stops or restarts
 * AppServices. Registry values under the current user decide whether the isolated store is cleared
 * and which co-brand is saved. OnExit unregisters the same handlers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Metrics;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Registry;
using SELREFEN.Win7.Services.Sockets;
using SELREFEN.Win7.UI.Controls.Daily;
using SELREFEN.Win7.UI.Controls.LaunchWizard;
using SELREFEN.Win7.UI.Controls.Maps;
using SELREFEN.Win7.UI.Controls.NoConnection;
using SELREFEN.Win7.UI.Controls.Now;
using SELREFEN.Win7.UI.Controls.Seasonal;
using SELREFEN.Win7.UI.Controls.Settings;
using SELREFEN.Win7.UI.Controls.Upgrade;
using SELREFEN.Win7.UI.Controls.Video;
using SELREFEN.Win7.UI.Windows.Main;
using SELREFEN.Win7.UI.Windows.Notification;
using SELREFEN.Win7.Services.Installation;
using MessageBox = System.Windows.MessageBox;
using SystemParameters = System.Windows.SystemParameters;
using SELREFEN.Win7.UI.Controls.Hourly;

namespace SELREFEN.Win7
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static, so the mutex handle stays referenced for the life of the process; it is created
        /// in OnStartup.
        /// </summary>
        static Mutex mutex;
       
        protected override void OnStartup(StartupEventArgs e)
        {
            // The working directory is set to the executable's folder, so relative paths resolve
            // against the install folder whatever folder the process was started from.
            var path = System.Windows.Forms.Application.ExecutablePath;
            Directory.SetCurrentDirectory(Path.GetDirectoryName(path));

            base.OnStartup(e);
           
           
            // Runs before the single-instance check, so a second instance that then exits still
            // clears the store when the flag is set.
            ClearStoreIfJustInstalled();

            // The handler marks an exception handled only when the "Application" event source
            // exists; otherwise WPF's default handling applies.
            DispatcherUnhandledException += OnUnhandledException;

            bool createdNew;
            var mutexName = String.Format("Global//{0}", "SELREFEN.Win7");
            // With initiallyOwned true, createdNew is true only for the process that created the
            // mutex; false means another instance already made it.
            mutex = new Mutex(true, mutexName, out createdNew);

            // Second instance: when the ping succeeds, the running instance is asked to open and
            // this one exits if the send worked. When the ping fails, isSuccess stays true, so the
            // message is shown and this one exits too. Only a failed send falls through to a full
            // startup.
            if (!createdNew)
            {
                var isSuccess = true;
                if (SocketService.Ping(15))
                {
                    isSuccess = SocketService.SendOpenMessage();
                }
                else
                {
                     MessageBox.Show("No internet connection available. Please try again when your internet connection is available.", "Skyline Forecast");
                }
               
                if (isSuccess)
                {
                    Current.Shutdown();
                    return;
                }
            }

            // ReleaseMutex throws ApplicationException when this thread does not own the mutex, as
            // in a second instance whose send failed; the empty catch swallows that.
            try
            {
                mutex.ReleaseMutex();
            }
            catch
            {
              
            }
            // The same check with the same argument as above, now made by every instance that goes
            // on to start.
            if (!SocketService.Ping(15))
            {
                MessageBox.Show("No internet connection available. Please try again when your internet connection is available.", "Skyline Forecast");
                Current.Shutdown();
                return;
            }
           
            // Initialized before the handlers and services, since the handlers below do their work
            // through DispatcherHelper.
            DispatcherHelper.Init();

            // All eight handlers are registered before AppServices.Start, so they are in place
            // once the services run; OnExit unregisters the same eight.
            Messenger.Register<FirstTimeLaunch>(OnFirstTimeLaunch);
            Messenger.Register<AppInitialized>(OnAppInit);
            Messenger.Register<BackgroundInitialized>(OnBackgroundInit);
            Messenger.Register<ShutDown>(OnShutDown);
            Messenger.Register<ShowMainWindow>(OnShowMainWindow);
            Messenger.Register<ShowSettings>(OnShowSettings);
            Messenger.Register<ShowForcedUpgrade>(OnShowForcedUpgrade);
            Messenger.Register<ShowNotificationWindow>(OnShowNotificationWindow);
            AppServices.Start();
            // SystemParameters gives the primary screen size in device-independent units.
            AppServices.Metrics.ScreenHeight = SystemParameters.PrimaryScreenHeight;
            AppServices.Metrics.ScreenWidth = SystemParameters.PrimaryScreenWidth;

            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            // NetworkChange raises its events on a thread of its own; the services start and stop
            // on the UI thread, which owns their timers.
            DispatcherHelper.InvokeAsync(CheckNetworkAvailability);
        }

        /// <summary>
        /// A missing value returns without writing anything. Any other value is reset to "false",
        /// so the store is cleared at most once per set flag; "True" in any letter case triggers
        /// the delete.
        /// </summary>
        private void ClearStoreIfJustInstalled()
        {
            var wasJustInstalled = RegistryHelper.GetFromRegistry("HKEY_CURRENT_USER", "SOFTWARE\\The Weather Channel", "JustInstalled");
            if (wasJustInstalled == null)
                return;

            if (wasJustInstalled.ToLower() == "true")
            {
                IsolatedStorageHelper.DeleteStore();
                 
            }
            RegistryHelper.SetToRegistry("HKEY_CURRENT_USER", "SOFTWARE\\The Weather Channel", "JustInstalled", "false");
        }

        private void SaveCoBrandToLocalSettings()
        {
            // When the registry has no Cobrand value, "Weather" is saved instead.
            var cobrand = RegistryHelper.GetFromRegistry("HKEY_CURRENT_USER", "SOFTWARE\\The Weather Channel", "Cobrand") ?? "Weather";
            AppServices.Settings.LocalSettings.CoBrand = cobrand;
            AppServices.Settings.SaveLocalSettings();
        }

       /// <summary>
       /// Losing the connection shows the full-screen NoInternet page and stops services. Regaining
       /// it restarts them, and only leaves NoInternet: for the wizard while it is not completed,
       /// for NowCtrl otherwise; any other page stays.
       /// </summary>
       private void CheckNetworkAvailability()
        {
            // Unlike the startup checks, Ping is called here without an argument.
            if (!SocketService.Ping())
            {
                Messenger.Send(new ChangeMainWindow { ControlType = typeof(NoInternet), ShowHeader = false, ShowFooter = false, IsFullScreen = true, ShowAd = false });
                AppServices.Stop();
                // NetworkAccessChanged is sent after the services stop, and after they start again
                // further down, so subscribers see a state that matches the services.
                Messenger.Send(new NetworkAccessChanged { IsEnabled = false });
             
            }
            else
            {
                AppServices.Start();
                Messenger.Send(new NetworkAccessChanged { IsEnabled = true });
                if (SELREFEN.Win7.UI.Windows.Main.MainWindow.GetCurrentPageType() == typeof(NoInternet))
                {
                    if (!AppServices.Settings.LocalSettings.IsFTLWizardCompleted)
                        Messenger.Send(new ChangeMainWindow() { ControlType = typeof(FTLWizard), ShowBody = false, IsFullScreen = true, ShowHeader = false, ShowFooter = false, ShowAd=false});
                    else
                        Messenger.Send(new ChangeMainWindow { ControlType = typeof(NowCtrl), ShowHeader = false });
                }
            }
        }

        /// <summary>
        /// e.IsAvailable is not read; both network events run the same ping-based check.
        /// </summary>
        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            DispatcherHelper.InvokeAsync(CheckNetworkAvailability);
        }

        /// <summary>
        /// Only the exception message is logged. If the event source is missing, Handled stays
        /// false and the exception is not marked handled.
        /// </summary>
        public void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (EventLog.SourceExists("Application"))
            {
                EventLog.WriteEntry("Application", e.Exception.Message, EventLogEntryType.Error);

                e.Handled = true;
            }
        }

        /// <summary>
        /// With no main window open, AllowOverride true opens a new window on UpgradeCtrl, and
        /// false starts the upgrade directly with no UI. With a window open, that window switches
        /// to a full-screen UpgradeCtrl that gets AllowOverride as its DataParameter.
        /// </summary>
        private void OnShowForcedUpgrade(ShowForcedUpgrade msg)
        {
            if (!SELREFEN.Win7.UI.Windows.Main.MainWindow.IsOpen)
            {
                if (msg.AllowOverride)
                {
                    var wnd = new MainWindow(typeof(UpgradeCtrl), msg.AllowOverride);
                    wnd.Show();
                }
                else
                {
                    AppServices.Installer.StartUpgrade();
                }
            }
            else
            {
                Messenger.Send(new ChangeMainWindow { ControlType = typeof(UpgradeCtrl), DataParameter = msg.AllowOverride, IsFullScreen = true, ShowBody = false, ShowFooter = false, ShowHeader = false, ShowAd = false});
            }
        }

        public void OnShowMainWindow(ShowMainWindow msg)
        {
            // The ping comes before the IsOpen check, so even with a window already open, a failed
            // ping shows the message.
            if (!SocketService.Ping())
            {
                MessageBox.Show("No internet connection available. Please try again when your internet connection is available.", "Skyline Forecast");
                return;
            }

            if (SELREFEN.Win7.UI.Windows.Main.MainWindow.IsOpen) 
                return;
            MainWindow wnd;
            if (!AppServices.Settings.LocalSettings.IsFTLWizardCompleted)
            {
                // Until the wizard is completed, the window opens on FTLWizard, with the same
                // flags used for maps and video in GetMainWithDefault.
                wnd = new MainWindow(typeof(FTLWizard), false, false, false, true);
            }
            else
            {
                wnd = GetMainWithDefault();
            }
            
            wnd.Show();
        }

        public void OnShowSettings(ShowSettings msg)
        {
            // The overlay is sent only if the wizard is completed and a window ended up open;
            // after a failed ping no window is open, so nothing more happens.
            OnShowMainWindow(new ShowMainWindow());
            if (AppServices.Settings.LocalSettings.IsFTLWizardCompleted)
            {
                if (SELREFEN.Win7.UI.Windows.Main.MainWindow.IsOpen)
                {
                    Messenger.Send(new ChangeMainWindow { ControlType = typeof(SettingsMain), IsOverlay = true, ShowHeader = false });
                }
            }
        }

        /// <summary>
        /// The beacon goes out only while the wizard is incomplete. The startup registration,
        /// legacy cleanup and local settings are saved each time, and the wizard page is shown
        /// whenever the window opens here, whatever IsFTLWizardCompleted holds.
        /// </summary>
        public async void  OnFirstTimeLaunch(FirstTimeLaunch msg)
        {
            if (!AppServices.Settings.LocalSettings.IsFTLWizardCompleted)
            {
                AppServices.Metrics.SendBeacon(BeaconType.FirstTimeLaunch);
            }

            var installService = new InstallerService();
            installService.MakeAsStartupApp(true);
            installService.UnRegisterLegacyApps();
            AppServices.Settings.LocalSettings.IsStartupApp = true;
            AppServices.Settings.SaveLocalSettings();
            SaveCoBrandToLocalSettings();
            DispatcherHelper.Invoke(() =>
            {
                if (AppServices.Settings.LocalSettings.ShowWindowOnStartUp && !SELREFEN.Win7.UI.Windows.Main.MainWindow.IsOpen)
                {
                    var wnd = new MainWindow();
                    wnd.Show();
                    Messenger.Send(new ChangeMainWindow() { ControlType = typeof(FTLWizard), ShowBody = false, IsFullScreen = true, ShowHeader = false, ShowFooter = false, ShowAd=false});
                }
            });
        }
    


    /// <summary>
    /// Once the locations and the background are initialized on a normal launch, the app is.
    /// </summary>
    private void OnBackgroundInit(BackgroundInitialized msg)
    {
        Messenger.Send(new AppInitialized());
    }

    /// <summary>
    /// Runs synchronously on the UI thread. The IsOpen check means a repeated AppInitialized does
    /// not open a second window, and ShowWindowOnStartUp false leaves the app without a window.
    /// </summary>
    public void OnAppInit(AppInitialized msg)
    {
        DispatcherHelper.Invoke(() =>
        {
            if (AppServices.Settings.LocalSettings.ShowWindowOnStartUp && !SELREFEN.Win7.UI.Windows.Main.MainWindow.IsOpen)
            {
                var wnd = GetMainWithDefault();
                wnd.Show();
            }
        });
    }

    private void OnShutDown(ShutDown msg)
    {
        // Services stop and the taskbar entry is removed before Shutdown; OnExit then calls
        // AppServices.Stop a second time.
        AppServices.Stop();
        AppServices.Notifications.RemoveTaskBar();
        Application.Current.Shutdown();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        AppServices.Stop();
        Messenger.UnRegister<FirstTimeLaunch>(OnFirstTimeLaunch);
        Messenger.UnRegister<ShowMainWindow>(OnShowMainWindow);
        Messenger.UnRegister<AppInitialized>(OnAppInit);
        Messenger.UnRegister<BackgroundInitialized>(OnBackgroundInit);
        Messenger.UnRegister<ShutDown>(OnShutDown);
        Messenger.UnRegister<ShowSettings>(OnShowSettings);
        Messenger.UnRegister<ShowForcedUpgrade>(OnShowForcedUpgrade);
        Messenger.UnRegister<ShowNotificationWindow>(OnShowNotificationWindow);
        base.OnExit(e);
    }
   
    /// <summary>
    /// Each message creates and shows a new NotifyWindow on the UI thread without waiting; there is
    /// no check for a window already shown.
    /// </summary>
    private void OnShowNotificationWindow(ShowNotificationWindow msg)
    {
        DispatcherHelper.InvokeAsync(() =>
        {
            var wnd = new NotifyWindow(msg.NotifyInfo, msg.NotifyClosed);
            wnd.Show();
        });
    }

    /// <summary>
    /// The server's StartPage is matched in any letter case: "Daily" opens DailyMain with true,
    /// true, true, false. An unrecognized value falls back to NowCtrl with the same arguments as
    /// "now".
    /// </summary>
    private MainWindow GetMainWithDefault()
    {
        var startPage = AppServices.Settings.ServerSettings.StartPage;
        switch (startPage.ToLower())
        {
            case "maps":
                return new MainWindow(typeof(MapsMain), false, false, false, true);
            case "daily":
                return new MainWindow(typeof(DailyMain), true, true, true, false);
            case "seasonal":
                return new MainWindow(typeof(SeasonalMain), true, true, true, false);
            case "now":
                return new MainWindow(typeof(NowCtrl), false, true, true, false);
            case "hourly":
                return new MainWindow(typeof(HourlyMain), true, true, true, false);
            case "video":
                return new MainWindow(typeof(VideoMain), false, false, false, true);
            default:
                return new MainWindow(typeof(NowCtrl), false, true, true, false);
        }
    }
}
}
