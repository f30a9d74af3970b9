/*
 * Keeps the app's tray icon and its alert notifications in step with weather messages. After
 * Start, Messenger messages about observations, severe weather, hourly forecasts, deleted
 * locations and the viewed location drive the handlers. The tray icon is redrawn with the current
 * temperature on a background colored by the most severe alert, and severe, non-severe and
 * precipitation items are rebuilt per location in NotificationItems. Severe and precipitation
 * items for active alert locations may also be queued as popups, at most once per three hours per
 * kind, shown one window at a time. The saved TaskBarLocation links the handlers:
 * OnViewLocationUpdated writes it and OnObsUpdated redraws only for it.
 */
namespace SELREFEN.Win7.Services.Notifications
{
  using Drawing = System.Drawing;
  using Forms = System.Windows.Forms;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Runtime.InteropServices;
  using SELREFEN.Win7.Models.Location;
  using SELREFEN.Win7.Models.Messages;
  using SELREFEN.Win7.Models.Notifications;
  using SELREFEN.Win7.Models.Weather;
  using SELREFEN.Win7.Services.Messaging;
  using SELREFEN.Win7.Services.Weather;

  public class NotificationService : IAppService
  {
    /// <summary>
    /// Tray icon whose Icon and Text are replaced by UpdateTaskBar; it stays null when the
    /// constructor runs in the designer.
    /// </summary>
    private readonly Forms.NotifyIcon ico;
    private readonly Forms.ContextMenu notifyMenu;
    /// <summary>
    /// Popup queue whose head is the notification window currently on screen; it is dequeued only
    /// when that window reports it closed, through ShowNextMsg.
    /// </summary>
    private readonly Queue<Notification> notifications = new Queue<Notification>(); 

    /// <summary>
    /// Frees the unmanaged handle that Bitmap.GetHicon creates in GetIcon.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr handle);

    public NotificationService()
    {
      // In the designer nothing is built, so ico, notifyMenu and NotificationItems stay null and
      // Start or RemoveTaskBar would fail there.
      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
      {
        return;
      }

      this.notifyMenu = new Forms.ContextMenu();
      this.notifyMenu.MenuItems.Add(new Forms.MenuItem("Open Application", (s, e) =>
        {
          Messenger.Send(new ShowMainWindow());
        }));
      this.notifyMenu.MenuItems.Add(new Forms.MenuItem("Settings", (s, e) =>
        {
          Messenger.Send(new ShowSettings());
        }));
      this.notifyMenu.MenuItems.Add(new Forms.MenuItem("Shutdown", (s, e) =>
        {
          Messenger.Send(new ShutDown());
        }));

      this.ico = new Forms.NotifyIcon();
      this.ico.Text = "Skyline Forecast";
      this.ico.Icon = new Drawing.Icon("Assets/SELREFEN.ico");
      this.ico.ContextMenu = this.notifyMenu;
      // Right clicks are left to the NotifyIcon, which opens the context menu; only a left click
      // opens the app, and only when the connectivity check passes.
      this.ico.Click += (s, e) =>
      {
        var mouseEvent = e as Forms.MouseEventArgs;
        if (mouseEvent == null || mouseEvent.Button != Forms.MouseButtons.Left)
        {
          return;
        }

        if (!Sockets.SocketService.Ping())
        {
          Forms.MessageBox.Show("No internet connection available. Please try again when your internet connection is available.", "Skyline Forecast");
          return;
        }

        Messenger.Send(new ShowMainWindow());
        // Calls the handler directly rather than through Messenger, so the icon and tooltip are
        // refreshed for the viewed location each time the window is opened.
        this.OnViewLocationUpdated(
          new ViewLocationUpdated()
          {
            CurrentViewLocation = AppServices.Locations.CurrentViewLocation
          });

        AppServices.Installer.CheckForUpgrade();
      };
      this.NotificationItems = new NotificationCollection();
    }

    /// <summary>
    /// Disposing removes the icon from the tray; the icon cannot be shown again afterwards.
    /// </summary>
    public void RemoveTaskBar()
    {
      this.ico.Dispose();
    }

    public NotificationCollection NotificationItems { get; set; }
    public int CurrentLocSevereCount { get; set; }

    /// <summary>
    /// Start must run before any of these messages are wanted; until then the icon is hidden and no
    /// handler is called.
    /// </summary>
    public void Start()
    {
      this.ico.Visible = true;
      Messenger.Register<ObsUpdated>(this.OnObsUpdated);
      Messenger.Register<SevereWxUpdated>(this.OnSevereUpdated);
      Messenger.Register<HourlyUpdated>(this.OnHourlyUpdated);
      Messenger.Register<LocationDeleted>(this.OnLocationDeleted);
      Messenger.Register<ViewLocationUpdated>(this.OnViewLocationUpdated);
    }

    /// <summary>
    /// Unregistering works because a method group of the same instance method on the same object
    /// makes an equal delegate; the icon itself stays visible.
    /// </summary>
    public void Stop()
    {
      Messenger.UnRegister<ObsUpdated>(this.OnObsUpdated);
      Messenger.UnRegister<SevereWxUpdated>(this.OnSevereUpdated);
      Messenger.UnRegister<HourlyUpdated>(this.OnHourlyUpdated);
      Messenger.UnRegister<LocationDeleted>(this.OnLocationDeleted);
      Messenger.UnRegister<ViewLocationUpdated>(this.OnViewLocationUpdated);
    }

    private async void OnViewLocationUpdated(ViewLocationUpdated msg)
    {
      // A null location leaves the icon, tooltip and saved settings unchanged.
      if (msg.CurrentViewLocation != null)
      {
        var obsProvider = new ObservationProvider();
        // The awaits resume on the UI thread, so the icon update and settings save run there, as
        // the other handlers of this service do.
        var cur = await obsProvider.GetCurrentCondition(msg.CurrentViewLocation, true, AppServices.Settings.LocalSettings.Units);
        var severeProvider = new SevereWxProvider();
        var sevItems = await severeProvider.GetSevereWeather(msg.CurrentViewLocation);
        // Min over nullable severities gives the lowest, which is the most severe. Severities 2
        // and 3 give 2, drawn OrangeRed; an empty list gives null, so 0 and Navy.
        int severity = sevItems.Min(o => o.Severity) ?? 0;
        this.UpdateTaskBar(cur.Temp, severity, msg.CurrentViewLocation);
        // Stored so that later ObsUpdated messages for this location redraw the tray icon.
        AppServices.Settings.LocalSettings.TaskBarLocation = msg.CurrentViewLocation;
        AppServices.Settings.SaveLocalSettings();
      }
    }

    private void OnLocationDeleted(LocationDeleted msg)
    {
      var items = this.NotificationItems.Where(o => o.Loc.Key == msg.Loc.Key);
      this.PurgeNotificationItems(items);
    }

    /// <summary>
    /// Removes one item per call and recurses on the rest, so the depth equals the number of items.
    /// The ToList copy lets callers pass a lazy Where over NotificationItems, which would otherwise
    /// be read while it is changed.
    /// </summary>
    private void PurgeNotificationItems(IEnumerable<Notification> items)
    {
      var itemsToDelete = items.ToList();
      if (!itemsToDelete.Any())
      {
        return;
      }

      this.NotificationItems.Remove(itemsToDelete[0]);
      itemsToDelete.RemoveAt(0);
      this.PurgeNotificationItems(itemsToDelete);
    }

    private async void OnHourlyUpdated(HourlyUpdated msg)
    {
      // Old precipitation items for the location are dropped on each update, even when the
      // location no longer has alerts.
      var hourlyRainForecasts = this.NotificationItems.Where(o => o.Loc.Key == msg.Location.Key && o.Type == NotificationType.Precip);
      this.PurgeNotificationItems(hourlyRainForecasts);
      
      if (AppServices.Settings.LocalSettings.AlertLocations.All(o => o.Location.Key != msg.Location.Key))
      {
        return;
      }

      var alertLoc = AppServices.Settings.LocalSettings.AlertLocations.FirstOrDefault(o => o.Location.Key == msg.Location.Key && o.IsActiveAlert);
      // Popups need an active alert and more than three hours since the last one: a last alert at
      // 10:00 allows a popup at 13:01 but not at 12:59.
      var showPopup = alertLoc != null && alertLoc.LastPrecipAlert.AddHours(3) < DateTime.Now;

      var provider = new HourlyProvider();
      // Resumes on the UI thread, where the notification list and popup queue are changed.
      var result = await provider.GetHourlyForecast(msg.Location, 6, AppServices.Settings.LocalSettings.Units);
      HourlyForecast rainForecast = null;
      // Takes the earliest of the six hourly forecasts whose icon code is a precipitation code.
      foreach (HourlyForecast forecast in result.Item1)
      {
        if (forecast.IconCode != null && WeatherService.IsPrecipCode(forecast.IconCode.Value))
        {
          rainForecast = forecast;
          break;
        }
      }

      if (rainForecast == null)
      {
        return;
      }

      var obsProvider = new ObservationProvider();
      var obs = await obsProvider.GetRainPhrase(msg.Location);
      // A reported rain phrase is preferred; otherwise the text is built from the forecast, such
      // as "Rain in the area starting at 3:00 PM" for a 15:00 forecast.
      if (obs != null && (obs.TypeCode != 0 && !string.IsNullOrEmpty(obs.StandardPhrase)))
      {
        this.DispatchPrecipMsg(msg.Location, rainForecast.IconCode, msg.Location.Name, obs.StandardPhrase, showPopup);
      }
      else if (rainForecast.Date != null)
      {
        var rainText = string.Format("{0} in the area starting at {1}", rainForecast.Text, rainForecast.Date.Value.ToString("h:mm tt"));
        this.DispatchPrecipMsg(msg.Location, rainForecast.IconCode, msg.Location.Name, rainText, showPopup);
      }

      // The three-hour window restarts only when a popup was allowed.
      if (alertLoc != null && showPopup)
      {
        alertLoc.LastPrecipAlert = DateTime.Now;
        AppServices.Settings.SaveLocalSettings();
      }
    }

    private async void OnObsUpdated(ObsUpdated msg)
    {
      {
        // Only the location saved as the taskbar location redraws the icon; observations for other
        // locations are ignored here.
        if (AppServices.Settings.LocalSettings.TaskBarLocation.Key == msg.Location.Key)
        {
          var severeProvider = new SevereWxProvider();
          var severe = await severeProvider.GetSevereWeather(msg.Location);
          int severity = severe.Min(o => o.Severity) ?? 0;
          this.UpdateTaskBar(msg.Obs.Temp, severity, msg.Location);
        }
      }
    }

    /// <summary>
    /// level only selects the icon's background color through GetIconColor.
    /// </summary>
    private void UpdateTaskBar(int? temp, int level, Location loc)
    {
      // With no temperature the plain application icon is shown; the tooltip then shows the name
      // with an empty temperature. The icon replaced is disposed, which frees its handle.
      var shown = this.ico.Icon;
      if (temp.HasValue)
      {
        this.ico.Icon = this.GetIcon(temp.Value, level);
      }
      else
      {
        this.ico.Icon = new Drawing.Icon("Assets/SELREFEN.ico");
      }
      shown.Dispose();

      // The tray takes at most 63 characters of tip, so a long place name is cut.
      var text = string.Format("Skyline Forecast ({0} {1}°) ", loc.Name, temp);
      this.ico.Text = text.Length > 63 ? text.Substring(0, 63) : text;
    }

    private void OnSevereUpdated(SevereWxUpdated msg)
    {
      // Both severe and non-severe items for the location are dropped and rebuilt from this
      // message.
      var severeWxAlerts = this.NotificationItems.Where(o => o.Loc.Key == msg.Location.Key && (o.Type == NotificationType.Severe || o.Type == NotificationType.NonSevere));
      this.PurgeNotificationItems(severeWxAlerts);
      if (AppServices.Settings.LocalSettings.AlertLocations.All(o => o.Location.Key != msg.Location.Key))
      {
        return;
      }

      var alertLoc = AppServices.Settings.LocalSettings.AlertLocations.FirstOrDefault(o => o.Location.Key == msg.Location.Key && o.IsActiveAlert);
      var showPopup = alertLoc != null && alertLoc.LastSevereAlert.AddHours(3) < DateTime.Now;
      // Only severity 1 counts as severe here; every other value, null included, goes to the
      // non-severe list, which never pops up.
      var severeItems = msg.SevereWx.Where(o => o.Severity == 1);
      bool dispatched = false;
      foreach (var svr in severeItems)
      {
        dispatched = true;
        this.DispatchSevereAlert(msg.Location, svr, showPopup);
      }

      foreach (var svr in msg.SevereWx.Where(o => o.Severity != 1))
      {
        this.DispatchNonSevereAlerts(msg.Location, svr);
      }

      if (!dispatched)
      {
        return;
      }

      // The severe timestamp is saved only when at least one severity-1 item was dispatched and
      // the location has an active alert, whether or not a popup was allowed.
      if (alertLoc == null)
      {
        return;
      }

      alertLoc.LastSevereAlert = DateTime.Now;
      AppServices.Settings.SaveLocalSettings();
    }

    /// <summary>
    /// Upgrade notices go to the popup queue only; with a null Loc they are never added to
    /// NotificationItems, where the purge filters read o.Loc.Key.
    /// </summary>
    public void DispatchUpgradeMsg(Action onClick)
    {
      var alert = new Notification()
        {
          IconPath = "SELREFEN.png",
          IsAlertMode = false,
          Text = "Click to see the new features and upgrade your Weather app.",
          Title = "A NEW upgrade is available",
          Loc = null,
          Type = NotificationType.Upgrade,
          OnNotifyClicked = onClick
        };

      this.notifications.Enqueue(alert);
      // A count of 1 means nothing was on screen, so this popup is shown now; otherwise it waits
      // until ShowNextMsg reaches it.
      if (this.notifications.Count == 1)
      {
        Messenger.Send(new ShowNotificationWindow() { NotifyInfo = alert, NotifyClosed = this.ShowNextMsg });
      }
    }

    /// <summary>
    /// Passed as NotifyClosed with each window, so closing one popup removes it from the queue and
    /// shows the next, chaining until the queue is empty.
    /// </summary>
    private void ShowNextMsg()
    {
      if (this.notifications.Count > 0)
      {
        this.notifications.Dequeue();
      }

      if (this.notifications.Count > 0)
      {
        var alert = this.notifications.Peek();
        Messenger.Send(new ShowNotificationWindow() { NotifyInfo = alert, NotifyClosed = this.ShowNextMsg });
      }
    }

    private void DispatchNonSevereAlerts(Location loc, SevereWeather svr)
    {
      // Text falls back to the description when there is no formatted text; a missing severity is
      // stored as 1.
      var alert = new Notification() { IconPath = "/SELREFEN.Win7.UI;component/Assets/SplashLogo.png", IsAlertMode = true, Text = svr.FormattedText ?? svr.Description, Title = "Non Severe Alert", Severity = svr.Severity ?? 1, Description = svr.Description, Loc = loc, Severe = svr, Type = NotificationType.NonSevere };

      // The item is added, and listeners told, only when the collection does not already contain
      // an equal item.
      if (!this.NotificationItems.Contains(alert))
      {
        this.NotificationItems.Add(alert);
        Messenger.Send(new NotificationsUpdated() { NotifyItems = this.NotificationItems });
      }
    }

    private void DispatchSevereAlert(Location loc, SevereWeather svr, bool showPopup)
    {
      var alert = new Notification()
      {
        IconPath = "/SELREFEN.Win7.UI;component/Assets/SplashLogo.png", 
        IsAlertMode = true, 
        Text = svr.FormattedText, 
        Description = svr.Description, 
        Title = "Severe Alert", 
        Severity = svr.Severity ?? 1,
        Loc = loc, 
        Severe = svr,
        Type = NotificationType.Severe 
      };

      if (!this.NotificationItems.Contains(alert))
      {
        this.NotificationItems.Add(alert);
        Messenger.Send(new NotificationsUpdated() { NotifyItems = this.NotificationItems });
      }

      if (!showPopup)
      {
        return;
      }

      this.notifications.Enqueue(alert);
      if (this.notifications.Count == 1)
      {
        Messenger.Send(new ShowNotificationWindow() { NotifyInfo = alert, NotifyClosed = this.ShowNextMsg });
      }
    }

    private void DispatchPrecipMsg(Location loc, int? iconCode, string title, string text, bool showPopup)
    {
      var alert = new Notification()
        {
          IconPath = string.Format("/SELREFEN.Win7.UI;component/Assets/WxIcons/{0}.png", iconCode), 
          IsAlertMode = false, 
          Text = text, 
          Title = title, 
          Loc = loc,
          Type = NotificationType.Precip
        };

      if (!this.NotificationItems.Contains(alert))
      {
        this.NotificationItems.Add(alert);
        Messenger.Send(new NotificationsUpdated() { NotifyItems = this.NotificationItems });
      }

      if (!showPopup)
      {
        return;
      }

      this.notifications.Enqueue(alert);
      if (this.notifications.Count == 1)
      {
        Messenger.Send(new ShowNotificationWindow() { NotifyInfo = alert, NotifyClosed = this.ShowNextMsg });
      }
    }

    /// <summary>
    /// Lower numbers are more severe: 1 Crimson, 2 OrangeRed, 3 Goldenrod, and 0 (no alert) or any
    /// other value Navy.
    /// </summary>
    private Drawing.Brush GetIconColor(int severity)
    {
      switch (severity)
      {
        case 1:
          return Drawing.Brushes.Crimson;
        case 2:
          return Drawing.Brushes.OrangeRed;
        case 3:
          return Drawing.Brushes.Goldenrod;
        default:
          return Drawing.Brushes.Navy;
      }
    }

    private Drawing.Icon GetIcon(int temp, int severity)
    {
      using (Drawing.Bitmap bm = new Drawing.Bitmap(24, 24))
      {
        using (Drawing.Graphics g = Drawing.Graphics.FromImage(bm))
        {
          // Temperatures 0 to 99 fit at 20 px; negatives and three digits, such as -12 or 104,
          // need more characters and use 15 px with a lower, further left start.
          int tempFontSize = (temp >= 0 && temp <= 99) ? 20 : 15;
          var color = this.GetIconColor(severity);
          int topMargin = (temp >= 0 && temp <= 99) ? 1 : 3;
          int leftMargin = (temp >= 0 && temp <= 99) ? -2 : -3;

          g.InterpolationMode = Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          g.PixelOffsetMode = Drawing.Drawing2D.PixelOffsetMode.HighQuality;
          g.SmoothingMode = Drawing.Drawing2D.SmoothingMode.AntiAlias;
          g.TextRenderingHint = Drawing.Text.TextRenderingHint.ClearTypeGridFit;
          // The whole 24 by 24 square is filled with the severity color before the temperature is
          // drawn in light text on it.
          g.FillRectangle(color, 0, 0, 24, 24);
          g.DrawString(temp.ToString(), new Drawing.Font(new Drawing.FontFamily("Tahoma"), tempFontSize, Drawing.FontStyle.Regular, Drawing.GraphicsUnit.Pixel), Drawing.Brushes.WhiteSmoke, new Drawing.PointF(leftMargin, topMargin));
          g.Flush();
        }

        // GetHicon creates an unmanaged icon handle; Icon.FromHandle does not take ownership of
        // it, so it is not freed when the bitmap is disposed. The icon returned is a copy that owns
        // its handle, and the first handle is destroyed here (on Windows, where it is one).
        IntPtr ptr = bm.GetHicon();
        using (var icon = Drawing.Icon.FromHandle(ptr))
        {
          var owned = (Drawing.Icon)icon.Clone();
          if (Environment.OSVersion.Platform == PlatformID.Win32NT)
          {
            DestroyIcon(ptr);
          }
          return owned;
        }
      }
    }
  }
}
