using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// What the weather pages read from the running program: the local settings as loaded at start
    /// and the forecast server's address; the URLs its providers build for a place.
    /// </summary>
    public static class Forecasts
    {
        public const string Server = "http://ds2.example/";

        /// <summary>
        /// A place of the tests, with the settings loaded and the server set.
        /// </summary>
        public static Location Place(string name)
        {
            if (AppServices.Settings.LocalSettings == null)
            {
                // Start replaces the server settings once their download fails (placeholder host).
                var first = AppServices.Settings.ServerSettings;
                TestHost.OnUi(AppServices.Settings.Start);
                WaitUntil(() => AppServices.Settings.ServerSettings != first);
            }
            AppServices.Settings.ServerSettings.DS2ServerAddress = Server;
            // The settings file is shared by every test run on the machine; the expected values are in English units.
            AppServices.Settings.LocalSettings.Units = UnitSystem.English;
            return new Location { Key = name, City = name, Country = "Testland" };
        }

        /// <summary>
        /// Lists the place among the alert locations, in place of what an earlier run saved for it
        /// (the settings file is saved whenever alerts change).
        /// </summary>
        public static void Alert(AlertLocation alert)
        {
            var list = AppServices.Settings.LocalSettings.AlertLocations;
            foreach (var saved in list.Where(o => o.Location.Key == alert.Location.Key).ToList())
                list.Remove(saved);
            list.Add(alert);
        }

        /// <summary>
        /// Makes the place the viewed one before a page loads, and waits for its ViewLocationUpdated
        /// to go by: a page loaded before would fill itself twice at once (Mono's UI thread has no
        /// synchronization context, so both fills run on pool threads). The pause lets
        /// Messenger.Send finish its unlocked walk over the handler list before the list changes.
        /// </summary>
        public static void View(Location loc)
        {
            var seen = new ManualResetEvent(false);
            Action<ViewLocationUpdated> handler = m => seen.Set();
            TestHost.OnUi(() => Messenger.Register(handler));
            AppServices.Locations.CurrentViewLocation = loc;
            Assert.True(seen.WaitOne(TimeSpan.FromSeconds(20)), "no ViewLocationUpdated message arrived");
            Thread.Sleep(100);
            TestHost.OnUi(() => Messenger.UnRegister(handler));
        }

        /// <summary>
        /// The URL of a feed for the place; the API key is empty in the default server settings.
        /// </summary>
        public static string Url(string feed, Location loc, string query)
        {
            return Server + feed + "/" + loc.Key + ".xml?key=" + query;
        }

        public static string Locale
        {
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// Waits until done holds on the UI thread. Polling rather than waiting for a message leaves
        /// the messenger time to finish its walk over the handler list before the test changes it
        /// (Messenger.Send enumerates it unlocked on a pool thread).
        /// </summary>
        public static void WaitUntil(Func<bool> done)
        {
            for (var i = 0; i < 100; i++)
            {
                Thread.Sleep(100);
                var ok = false;
                TestHost.OnUi(() => ok = done());
                if (ok)
                    return;
            }
            Assert.Fail("timed out");
        }
    }
}
