/*
 * Drives the notification service with severe-weather and hourly messages and with cached hourly
 * and now-cast data. The tests check which notifications are listed, which popups are shown and in
 * what order, and the tray icon's tip text. Alert settings are rewritten per test through Alert,
 * and the tray icon is read from the service's private field by reflection. One test swaps in a
 * collection that records the thread of each insert, and another checks Notification equality in a
 * HashSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Notifications;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// Builds a SevereWxUpdated for one location holding one alert, with Text set the same as
        /// Description.
        /// </summary>
        private static SevereWxUpdated Severe(string key, int severity, string description)
        {
            var severe = new SevereWeatherCollection { new SevereWeather { Severity = severity, Description = description, Text = description } };
            return new SevereWxUpdated { Location = TestHost.Loc(key), SevereWx = severe };
        }

        /// <summary>
        /// Leaves exactly one alert location in the local settings; hoursSinceLastPopup backdates
        /// LastSevereAlert, so 24 lies outside the three-hour quiet period and 2 inside it.
        /// </summary>
        private static AlertLocation Alert(string key, bool active, int hoursSinceLastPopup)
        {
            var alerts = AppServices.Settings.LocalSettings.AlertLocations;
            alerts.Clear();
            var alert = new AlertLocation { Location = TestHost.Loc(key), IsActiveAlert = active, LastSevereAlert = DateTime.Now.AddHours(-hoursSinceLastPopup) };
            alerts.Add(alert);
            return alert;
        }

        [Fact]
        public void SevereAndHourlyInputBecomeNotificationsAndPopups()
        {
            TestHost.Settings();
            var alert = Alert("n1", true, 24);
            // The expected rain icon, 11, comes from these hourly entries.
            TestHost.Serve(TestHost.Ds2 + "hf/n1.xml?key=k&hours=6&locale=" + TestHost.Locale,
                "<hf><hourlyforecast><dateTime>1700000000</dateTime><icon>30</icon></hourlyforecast><hourlyforecast><dateTime>1700003600</dateTime><icon>11</icon></hourlyforecast></hf>");
            TestHost.Serve(TestHost.Ds2 + "wwir/n1.xml?key=k", "<x><wwir><standardPhrase>Rain in 20 minutes</standardPhrase><overallType>1</overallType></wwir></x>");
            var message = Severe("n1", 1, "Tornado Warning");
            // A second, lower alert is added; the listing expects it as NonSevere after the Severe
            // one, while the popup describes only the severity-1 warning.
            message.SevereWx.Add(new SevereWeather { Severity = 3, Description = "Wind Advisory" });

            using (TestHost.Run(AppServices.Notifications))
            {
                // Registered before the severe message is sent, so the NotificationsUpdated it
                // causes is not missed.
                var updated = TestHost.Next<NotificationsUpdated>();
                var severe = TestHost.WaitFor<ShowNotificationWindow>(() => Messenger.Send(message));
                Assert.Equal(NotificationType.Severe, severe.NotifyInfo.Type);
                Assert.Equal("Tornado Warning", severe.NotifyInfo.Description);
                Assert.Equal("Severe NonSevere", string.Join(" ", TestHost.Get(updated).NotifyItems.Where(o => o.Loc.Key == "n1").Select(o => o.Type)));
                // The popup stamps LastSevereAlert, which Alert had backdated 24 hours.
                Assert.True(alert.LastSevereAlert > DateTime.Now.AddMinutes(-1));

                // The rain popup waits in the queue until the severe one is closed.
                var rain = TestHost.WaitFor<ShowNotificationWindow>(() =>
                {
                    Messenger.Send(new HourlyUpdated { Location = TestHost.Loc("n1") });
                    // Closing the severe popup is what lets the queued rain popup out; match skips
                    // any other popup.
                    TestHost.OnUi(severe.NotifyClosed);
                }, m => m.NotifyInfo.Type == NotificationType.Precip);
                TestHost.OnUi(rain.NotifyClosed);
                Assert.Equal("Rain in 20 minutes", rain.NotifyInfo.Text);
                // The icon path is built from the hourly icon code 11 served above.
                Assert.Equal("/SELREFEN.Win7.UI;component/Assets/WxIcons/11.png", rain.NotifyInfo.IconPath);
                Assert.True(alert.LastPrecipAlert > DateTime.Now.AddMinutes(-1));
            }
        }

        /// <summary>
        /// Case true, 2: alerts are on but the last popup was 2 hours ago; case false, 24: the last
        /// popup was long ago but alerts are off. Both should list the alert without a popup.
        /// </summary>
        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 24)]
        public void ASevereAlertIsListedButNotShownWithinThreeHoursOrWhenAlertsAreOff(bool active, int hoursSinceLastPopup)
        {
            TestHost.Settings();
            // The key carries the case, so the two cases use the locations n2True and n2False.
            var key = "n2" + active;
            Alert(key, active, hoursSinceLastPopup);

            using (TestHost.Run(AppServices.Notifications))
            {
                var updated = TestHost.Next<NotificationsUpdated>();
                // Collects for one second after the send; an empty list means no popup came in
                // that time.
                var popups = TestHost.Collect<ShowNotificationWindow>(() => Messenger.Send(Severe(key, 1, "Flood Warning")), 1000);

                Assert.Empty(popups);
                Assert.Single(TestHost.Get(updated).NotifyItems, o => o.Loc.Key == key && o.Type == NotificationType.Severe);
            }
        }

        [Fact]
        public void TheTrayShowsTheTemperatureOfTheViewingLocation()
        {
            TestHost.Settings();
            TestHost.Serve(TestHost.Ds2 + "obs_hirad/n3.xml?key=k&locale=" + TestHost.Locale, "<obs><observation><temp>64</temp></observation></obs>");
            TestHost.Serve(TestHost.Ds2 + "now_hirad/n3.xml?key=k", "<now/>");
            // The tray icon is reachable only through the private field ico.
            var tray = (NotifyIcon)typeof(Services.Notifications.NotificationService).GetField("ico", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppServices.Notifications);

            using (TestHost.Run(AppServices.Notifications))
            {
                TestHost.View(TestHost.Loc("n3", "Macon"));
                // Polled because the tip changes only after the served observation is read; 64 is
                // the served temperature.
                TestHost.Until(() => tray.Text.Contains("Macon 64°"));
            }
            // The viewing location is also saved as the taskbar location in LocalSettings.json.
            Assert.Equal("n3", TestHost.Stored<AppSettings>("LocalSettings.json").TaskBarLocation.Key);
        }

        [Fact]
        public void TheTrayTipOfAPlaceWithALongNameIsCutToWhatTheTrayTakes()
        {
            const string name = "Llanfairpwllgwyngyllgogerychwyrndrobwllllantysiliogogogoch";
            TestHost.Settings();
            TestHost.Serve(TestHost.Ds2 + "obs_hirad/n4.xml?key=k&locale=" + TestHost.Locale, "<obs><observation><temp>50</temp></observation></obs>");
            TestHost.Serve(TestHost.Ds2 + "now_hirad/n4.xml?key=k", "<now/>");
            var tray = (NotifyIcon)typeof(Services.Notifications.NotificationService).GetField("ico", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppServices.Notifications);

            using (TestHost.Run(AppServices.Notifications))
            {
                TestHost.View(TestHost.Loc("n4", name));
                // The name is too long for the tip, so only its start is waited for.
                TestHost.Until(() => tray.Text.StartsWith("Skyline Forecast (Llanfair"));
            }
            // A WinForms NotifyIcon tip holds at most 63 characters, so the cut tip is expected to
            // fill exactly that.
            Assert.Equal(63, tray.Text.Length);
            Assert.Equal("n4", TestHost.Stored<AppSettings>("LocalSettings.json").TaskBarLocation.Key);
        }

        /// <summary>
        /// Records whether each notification was added on the UI thread.
        /// </summary>
        private sealed class ThreadRecordingCollection : NotificationCollection
        {
            public readonly List<bool> OnUi = new List<bool>();

            protected override void InsertItem(int index, Notification item)
            {
                // CheckAccess is true only on the dispatcher's thread, the test host's UI thread;
                // the lock guards against inserts from several threads.
                lock (OnUi) OnUi.Add(TestHost.Dispatcher.CheckAccess());
                base.InsertItem(index, item);
            }
        }

        [Fact]
        public void RainFetchedFromTheServerIsListedOnTheUiThread()
        {
            var server = TestHost.Settings();
            Alert("n6", false, 24);
            var items = new ThreadRecordingCollection();
            // Kept so the service's own collection can be restored, since AppServices is shared by
            // every test.
            var before = AppServices.Notifications.NotificationItems;
            using (var web = new LoopbackServer())
            {
                // These requests go to the loopback server rather than the cache, and responses
                // are looked up by path alone, so the query does not matter.
                web.Responses["/hf/n6.xml"] = Encoding.UTF8.GetBytes("<hf><hourlyforecast><dateTime>1700000000</dateTime><icon>11</icon></hourlyforecast></hf>");
                web.Responses["/wwir/n6.xml"] = Encoding.UTF8.GetBytes("<x><wwir><standardPhrase>Rain in 10 minutes</standardPhrase><overallType>1</overallType></wwir></x>");
                // Points the data server at the loopback root; finally restores Ds2 for later
                // tests.
                server.DS2ServerAddress = web.Root;
                AppServices.Notifications.NotificationItems = items;
                try
                {
                    using (TestHost.Run(AppServices.Notifications))
                        TestHost.WaitFor<NotificationsUpdated>(() => Messenger.Send(new HourlyUpdated { Location = TestHost.Loc("n6") }));
                }
                finally
                {
                    AppServices.Notifications.NotificationItems = before;
                    server.DS2ServerAddress = TestHost.Ds2;
                }
            }
            // Exactly one notification was inserted, and on the UI thread.
            Assert.Equal(new[] { true }, items.OnUi);
        }

        [Fact]
        public void AHashSetFindsANotificationByItsLocationAndText()
        {
            // A notification with no location, which must still hash and compare.
            var unplaced = new Notification { Text = "Fog" };
            var set = new HashSet<Notification> { unplaced, new Notification { Loc = TestHost.Loc("n4"), Text = "Fog", Title = "Fog Advisory" } };

            // Add returns false: an item with the same location key and text is already there,
            // though its Title differs.
            Assert.False(set.Add(new Notification { Loc = TestHost.Loc("n4"), Text = "Fog" }));
            // Remove finds the unplaced one, so a null location works in equality and hashing.
            Assert.True(set.Remove(unplaced));
        }
    }
}
