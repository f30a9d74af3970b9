using System;
using System.Linq;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Notifications;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// NotificationsViewModel holds WPF types, which Mono cannot load: the banner counts the
    /// place's Severe and NonSevere items of the notification service, tested here.
    /// </summary>
    public class AlertsBannerTests
    {
        [Fact]
        public void APlacesAlertsBecomeOneSevereAndOneNonSevereItem()
        {
            var loc = Forecasts.Place("banner");
            TestHost.OnUi(() =>
            {
                // Alerted just now, so no popup is queued.
                Forecasts.Alert(new AlertLocation { Location = loc, LastSevereAlert = DateTime.Now });
                AppServices.Notifications.Start();
            });
            try
            {
                var wx = new SevereWeatherCollection
                {
                    new SevereWeather { Severity = 1, Text = "Tornado warning" },
                    new SevereWeather { Severity = 3, Text = "Wind advisory" }
                };
                Messenger.Send(new SevereWxUpdated { Location = loc, SevereWx = wx });
                var items = AppServices.Notifications.NotificationItems;
                Forecasts.WaitUntil(() => items.Count(o => o.Loc.Key == loc.Key) == 2);

                Assert.Equal(new[] { NotificationType.Severe, NotificationType.NonSevere },
                             items.Where(o => o.Loc.Key == loc.Key).Select(o => o.Type).ToArray());
            }
            finally
            {
                TestHost.OnUi(AppServices.Notifications.Stop);
            }
        }
    }
}
