/*
 * Picks and rotates the application's background image from themes listed in server settings,
 * announcing each choice in a BackgroundImageUpdated message. Start subscribes to location, theme
 * and settings messages and shows the built-in default image. When locations are initialized, the
 * saved theme type is looked up and, if its files are missing, downloaded into a Themes folder
 * beside the executable before switching. Switching clears every trigger, saves the choice to
 * local settings, then subscribes to the messages or starts the timer named by the theme's trigger
 * type. ShowNextImage re-reads the theme from local settings and steps on from CurrentBkg, so
 * these two values are the state shared across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using SELREFEN.Win7.Models.Backgrounds;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services.Download;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Weather;

namespace SELREFEN.Win7.Services.Themes
{
    /// <summary>
    /// ThemeService 
    /// 
    /// </summary>
    public class ThemeService
    {
        #region Instance Variables/Events/Properties

        /// <summary>
        /// Created once in Start and reused: UnRegisterAllTriggers only stops it, so its Tick
        /// handler stays attached and the Timer and All triggers restart the same instance.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Keys are weather icon codes 0 to 47, and {0} is filled with "Day" or "Night". An
        /// IconCode outside that range is not looked up (ShowNextWeatherImage shows the first image).
        /// </summary>
        private static readonly Dictionary<int,string> iconMapping =
            new Dictionary<int, string>
                {
                    {0, "ThunderStorm{0}.jpg"},
                    {1, "ThunderStorm{0}.jpg"},
                    {2, "ThunderStorm{0}.jpg"},
                    {3, "ThunderStorm{0}.jpg"},
                    {4, "ThunderStorm{0}.jpg"},
                    {5, "Ice{0}.jpg"},
                    {6, "Rainy{0}.jpg"},
                    {7, "Snow{0}.jpg"},
                    {8, "Ice{0}.jpg"},
                    {9, "Rainy{0}.jpg"},
                    {10, "Ice{0}.jpg"},
                    {11, "Rainy{0}.jpg"},
                    {12, "Rainy{0}.jpg"},
                    {13, "Snow{0}.jpg"},
                    {14, "Snow{0}.jpg"},
                    {15, "Snow{0}.jpg"},
                    {16, "Snow{0}.jpg"},
                    {17, "Rainy{0}.jpg"},
                    {18, "Rainy{0}.jpg"},
                    {19, "Foggy{0}.jpg"},
                    {20, "Foggy{0}.jpg"},
                    {21, "Foggy{0}.jpg"},
                    {22, "Foggy{0}.jpg"},
                    {23, "MostlyCloudy{0}.jpg"},
                    {24, "PartlyCloudy{0}.jpg"},
                    {25, "Cloudy{0}.jpg"},
                    {26, "Cloudy{0}.jpg"},
                    {27, "MostlyCloudy{0}.jpg"},
                    {28, "MostlyCloudy{0}.jpg"},
                    {29, "PartlyCloudy{0}.jpg"},
                    {30, "PartlyCloudy{0}.jpg"},
                    {31, "Clear{0}.jpg"},
                    {32, "Clear{0}.jpg"},
                    {33, "Clear{0}.jpg"},
                    {34, "Clear{0}.jpg"},
                    {35, "Rainy{0}.jpg"},
                    {36, "Clear{0}.jpg"},
                    {37, "ThunderStorm{0}.jpg"},
                    {38, "ThunderStorm{0}.jpg"},
                    {39, "Rainy{0}.jpg"},
                    {40, "Rainy{0}.jpg"},
                    {41, "Snow{0}.jpg"},
                    {42, "Snow{0}.jpg"},
                    {43, "Snow{0}.jpg"},
                    {44, "Clear{0}.jpg"},
                    {45, "Rainy{0}.jpg"},
                    {46, "Snow{0}.jpg"},
                    {47, "ThunderStorm{0}.jpg"}
                };

        /// <summary>
        /// CurrentBkg
        /// </summary>
        public BkgImage CurrentBkg { get; private set; }

        #endregion

        #region Action Methods

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            // These subscriptions last until Stop; the trigger subscriptions are added and removed
            // per theme instead.
            Messenger.Register<LocationsInitialized>(OnLocationsInit);
            Messenger.Register<ChangeTheme>(OnChangeTheme);
            Messenger.Register<SettingsUpdated>(OnSettingsUpdated);

            // With the Timer or All trigger, the running timer advances the image once a minute; a
            // DispatcherTimer raises Tick on the dispatcher of the thread that created it.
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(60) };
            timer.Tick += TimerTick;

            // Shown before any theme is known; OnLocationsInit later replaces it with the saved
            // theme.
            ShowDefaultTheme();
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            // The timer is stopped through UnRegisterAllTriggers but not released, and its Tick
            // handler remains attached.
            Messenger.UnRegister<LocationsInitialized>(OnLocationsInit);
            Messenger.UnRegister<ChangeTheme>(OnChangeTheme);
            Messenger.UnRegister<SettingsUpdated>(OnSettingsUpdated);

            UnRegisterAllTriggers();
        }

        /// <summary>
        /// OnSettingsUpdated
        /// </summary>
        private void OnSettingsUpdated(SettingsUpdated msg)
        {
            // The default is restored only when the saved type no longer matches a server theme;
            // otherwise the running triggers are left alone.
            var theme = GetCurrentTheme();

            if(theme == null)
            {
                UnRegisterAllTriggers();
                ShowDefaultTheme();
            }
        }

        /// <summary>
        /// ShowDefaultTheme
        /// </summary>
        private void ShowDefaultTheme()
        {
            // Clearing triggers first keeps a tick or message from replacing the default image
            // straight away.
            UnRegisterAllTriggers();

            // The Url is a pack-style path into the UI assembly's resources, while theme images
            // use file paths under the Themes folder.
            var bkgImage = new BkgImage
            {
                ImageName =  "Default.jpg",
                LastUpdated = DateTime.Now,
                Url = "/SELREFEN.Win7.UI;component/Assets/Themes/Default.jpg"
            };
            CurrentBkg = bkgImage;
            // CurrentBkg also keeps the image so ShowNextImage can continue from it; Default.jpg
            // is in no theme's list, so the next rotation starts at the first image.
            Messenger.Send(new BackgroundImageUpdated { NewImage = bkgImage });
        }

        /// <summary>
        /// UnRegisterAllTriggers
        /// </summary>
        private void UnRegisterAllTriggers()
        {
            // The guard covers calls made before Start has created the timer.
            if(timer != null)
            {
                timer.Stop();
            }
            // All three trigger subscriptions are removed whichever trigger the previous theme
            // used, so switching needs no record of the old trigger type.
            Messenger.UnRegister<ViewLocationUpdated>(OnViewLocChanged);
            Messenger.UnRegister<ChangeMainWindow>(OnPageChanged);
            Messenger.UnRegister<ObsUpdated>(OnObsUpdated);
        }

        /// <summary>
        /// TimerTick
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            // Only reached while the timer runs, that is for the Timer and All triggers.
            ShowNextImage();
        }

        /// <summary>
        /// OnLocationsInit
        /// </summary>
        private void OnLocationsInit(LocationsInitialized msg)
        {
            // GetCurrentTheme returns null when the saved type is not among the server themes;
            // the default backdrop then stays, as after a settings update.
            var theme = GetCurrentTheme();
            // With no matching server theme the default image is shown again here.
            if (theme == null)
            {
                ShowDefaultTheme();
            }
            else
            {
                // Going through OnChangeTheme rather than SwitchToTheme makes startup download a
                // theme whose files are missing locally.
                OnChangeTheme(new ChangeTheme()
                    {
                        NewTheme = theme.Type
                    });
            }
            // Sent in both branches and before a pending download completes, so it marks that
            // initialization ran, not that the theme's image is on screen.
            Messenger.Send(new BackgroundInitialized());
        }

        /// <summary>
        /// OnViewLocChanged
        /// </summary>
        private void OnViewLocChanged(ViewLocationUpdated msg)
        {
            ShowNextImage();
        }

        private void OnObsUpdated(ObsUpdated msg)
        {
            // Observations may arrive for any location; only those for the location on view change
            // the image.
            if (msg.Location.Key != AppServices.Locations.CurrentViewLocation.Key)
            {
                return;
            }
            ShowNextImage();
        }

        /// <summary>
        /// OnPageChanged
        /// </summary>
        private void OnPageChanged(ChangeMainWindow msg)
        {
            ShowNextImage();
        }

        /// <summary>
        /// SetThemeTriggers
        /// </summary>
        private void SetThemeTriggers(BkgTheme theme)
        {
            // Nothing is saved and the triggers stay cleared.
            if (theme == null)
            {
                return;
            }
            // The choice is saved first, because ShowNextImage reads the theme back from local
            // settings and would otherwise use the previous one.
            SaveThemeToLocalSettings(theme);

            // A Default theme shows the built-in image whatever its trigger type, and registers no
            // triggers.
            if (theme.Type == ThemeType.Default)
            {
                ShowDefaultTheme();
                return;
            }
            // Each trigger shows one image at once and then subscribes to what advances it;
            // InitOnly shows that single image and never advances.
            switch (theme.TriggerType)
            {
                case ThemeTrigger.LocationChanged:
                    ShowNextImage();
                    Messenger.Register<ViewLocationUpdated>(OnViewLocChanged);
                    break;

                case ThemeTrigger.PageChanged:
                    ShowNextImage();
                    Messenger.Register<ChangeMainWindow>(OnPageChanged);
                    break;

                case ThemeTrigger.Timer:
                    ShowNextImage();
                    // The first tick comes one interval, 60 seconds, after the image shown just
                    // before.
                    timer.Start();
                    break;

                case ThemeTrigger.Weather:
                    ShowNextImage();
                    // Weather also follows the viewed location, since conditions differ per
                    // location.
                    Messenger.Register<ViewLocationUpdated>(OnViewLocChanged);
                    Messenger.Register<ObsUpdated>(OnObsUpdated);
                    break;

                case ThemeTrigger.All:
                    ShowNextImage();
                    Messenger.Register<ViewLocationUpdated>(OnViewLocChanged);
                    Messenger.Register<ObsUpdated>(OnObsUpdated);
                    Messenger.Register<ChangeMainWindow>(OnPageChanged);
                    timer.Start();
                    break;

                case ThemeTrigger.InitOnly:
                    ShowNextImage();
                    break;

                // An unlisted trigger type shows nothing and registers nothing, though the theme
                // has already been saved.
                default:
                    return;
            }
        }

        /// <summary>
        /// OnChangeTheme
        /// </summary>
        private void OnChangeTheme(ChangeTheme msg)
        {
            // The message carries only a type; the image list and download urls come from server
            // settings.
            var newTheme = AppServices.Settings.ServerSettings.BkgThemes.FirstOrDefault(o => o.Type == msg.NewTheme);

            // Needs to be downloaded
            if (!IsThemeDownloaded(newTheme))
            {
                // Ensure Directory exists
                var dir = GetThemeDir(newTheme);
                // CreateDirectory also creates the Themes parent folder if it is absent.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Download the theme
                DownloadTheme(newTheme, (o) =>
                    {
                        // On failure no switch happens, so the earlier theme, its triggers and the
                        // saved setting all stay; on success the switch runs on the thread that
                        // delivers the download callback.
                        if(o)
                        {
                            SwitchToTheme(newTheme);
                        }                        
                    });
                // Returning here defers the switch until every file has arrived.
                return;
            }
            // Files already present locally: the switch runs at once, on the caller's thread.
            SwitchToTheme(newTheme);
        }

        private void SwitchToTheme(BkgTheme theme)
        {
            // Clearing first keeps the previous theme's subscriptions and timer from mixing with
            // the new trigger's.
            UnRegisterAllTriggers();
            SetThemeTriggers(theme);
        }

        /// <summary>
        /// ShowNextImage
        /// </summary>
        private void ShowNextImage()
        {
            BkgImage bkgImage;

            // Load current theme
            var theme = GetCurrentTheme();

            // No theme found is a default theme
            if (theme == null)
            {
                ShowDefaultTheme();
                return;
            }

            // If weather icon replacement mode.. Do one thing
            if (theme.Type == ThemeType.Weather)
            {
                // Weather themes do not rotate by position; the image follows current conditions.
                ShowNextWeatherImage();
                return;
            }

            // Do not already have a bkg, get the first one in the list.
            if (CurrentBkg == null)
            {
                // Taking the first image as current means the step below shows the second one, or
                // the first again when the list has one entry.
                CurrentBkg = theme.Images[0];
            }

            // Find BkgImg for Current name
            var curBkgImg = theme.Images.FirstOrDefault(o => o.ImageName == CurrentBkg.ImageName);

            // Get index of that
            var idx = theme.Images.IndexOf(curBkgImg);
            
            // Get Next
            idx = (((idx + 1) > (theme.Images.Count() - 1) ? 0 : idx + 1));

            // Example with three images: current at index 2 gives 3 > 2, wrapping to 0; current at
            // index 0 gives 1. A current name not in the list, such as Default.jpg, gives IndexOf
            // -1 and so index 0.
            var nextImg = theme.Images[idx].ImageName;

            // Load Path and Create Image For Full Path use
            var imgPath = GetThemeDir(theme);
            // Url is the local file in the theme folder, not the download url the theme's own
            // image entry carries.
            bkgImage = new BkgImage()
            {
                ImageName = nextImg,
                LastUpdated = DateTime.Now,
                Url = Path.Combine(imgPath, nextImg)
            };
            CurrentBkg = bkgImage;
            Messenger.Send(new BackgroundImageUpdated { NewImage = bkgImage });
        }

        /// <summary>
        /// This is async void, so nothing here may throw: without a viewing location or with an icon
        /// code the table lacks, the first image is shown as for missing data.
        /// Because of ConfigureAwait(false), the code after the await can run off the UI thread.
        /// </summary>
        private async void ShowNextWeatherImage()
        {
            // Without a viewing location no request is made and the condition stays null.
            var loc = AppServices.Locations.CurrentViewLocation;
            var provider = new ObservationProvider();
            CurrentCondition c = loc == null ? null : await provider.GetCurrentCondition(loc, true, AppServices.Settings.LocalSettings.Units).ConfigureAwait(false);

            // Default First Value
            var idx = 0;
            var dn = "Day";

            // The folder is read after the await, from whichever theme is saved at that moment.
            var dir = GetThemeDir(GetCurrentTheme());

            string imgPath;
            BkgImage bkgImage;

            // Do we have observation data?
            if (c == null || c.SunRiseSet == null || c.SunRiseSet.Set == null || c.IconCode == null || !iconMapping.ContainsKey(c.IconCode.Value))
            {

                // Load Path and Create Image For Full Path use
                imgPath = Path.Combine(dir, string.Format(iconMapping[idx], dn));
                // The fallback uses key 0 with "Day"; ImageName keeps the unformatted pattern
                // while Url holds the formatted file name.
                bkgImage = new BkgImage()
                {
                    ImageName = iconMapping[idx],
                    LastUpdated = DateTime.Now,
                    Url = imgPath
                };
                CurrentBkg = bkgImage;
                Messenger.Send(new BackgroundImageUpdated { NewImage = bkgImage });
                return;
            }

            // Calculate Day/Night
            var dt = DateTime.Now;
            // Only sunset is compared, so any time before it counts as Day; with sunset at 18:30,
            // 20:00 gives Night and icon code 32 gives ClearNight.jpg.
            dn = dt > c.SunRiseSet.Set.GetValueOrDefault() ? "Night" : "Day";

            // Get value from Lookup
            idx = c.IconCode.Value;

            // Load Path and Create Image For Full Path use
            imgPath = Path.Combine(dir, string.Format(iconMapping[idx], dn));
            bkgImage = new BkgImage()
            {
                ImageName = iconMapping[idx],
                LastUpdated = DateTime.Now,
                Url = imgPath
            };
            CurrentBkg = bkgImage;
            Messenger.Send(new BackgroundImageUpdated { NewImage = bkgImage });
        }

        /// <summary>
        /// Starts one download per image under a shared batch id and reports progress through
        /// BackgrndDownloadStatus messages; completed receives true once all files are done, false
        /// on an error.
        /// </summary>
        private void DownloadTheme(BkgTheme theme, Action<bool> completed)
        {
            // Shared by every callback of this call through the closure.
            var cnt = 0;
            var msg = string.Format("Downloading theme {0}", theme.Type);
            // A fresh id per call, so callbacks from an earlier download of the same theme are not
            // counted.
            var batchId = Guid.NewGuid().ToString();

            // Download all the background files
            foreach (var img in theme.Images)
            {
                // The destination is the same path IsThemeDownloaded later checks for.
                AppServices.FileDownloader.DownloadFile(batchId, img.Url, Path.Combine(GetThemeDir(theme), img.ImageName), (o) =>
                    {
                        if (o.Info.BatchId != batchId)
                        {
                            return;
                        }

                        if (o.State == DownloadService.DownloadState.FileCompleted)
                        {
                            // Callbacks run on pool threads: the count each one takes decides
                            // alone whether it completed the theme.
                            var completedCount = Interlocked.Increment(ref cnt);

                            // One progress message per finished file.
                            Messenger.Send(new BackgrndDownloadStatus (batchId)
                            {
                                DownloadFailed = false,
                                DownloadRequestsCompleted = completedCount, 
                                TotalDownloadRequests = theme.Images.Count(),
                                StatusMessage = msg
                            });

                            // With four images the increments return 1 to 4 and only the call that
                            // gets 4 matches, so completed(true) runs once, after a second status
                            // message with the same numbers.
                            if (completedCount == theme.Images.Count())
                            {
                                Messenger.Send(new BackgrndDownloadStatus(batchId)
                                {
                                    DownloadFailed = false,
                                    DownloadRequestsCompleted = completedCount,
                                    TotalDownloadRequests = theme.Images.Count(),
                                    StatusMessage = msg
                                });

                                completed(true);
                            }
                        }

                        // Every file that errors sends a failure status and calls
                        // completed(false).
                        if (o.State == DownloadService.DownloadState.Error)
                        {
                            Messenger.Send(new BackgrndDownloadStatus(batchId)
                            {
                                DownloadFailed = true,
                                DownloadRequestsCompleted = cnt,
                                TotalDownloadRequests = theme.Images.Count(),
                                StatusMessage = msg
                            });

                            completed(false);
                        }
                    });
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// GetThemeDir
        /// </summary>
        private string GetThemeDir(BkgTheme theme)
        {
            // For example, a Weather theme lives in Themes\Weather beside the executable; the
            // folder name is the enum value's name.
            var wpfPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            var themePath = Path.Combine(wpfPath, "Themes");
            return Path.Combine(themePath, theme.Type.ToString());
        }

        /// <summary>
        /// IsThemeDownloaded
        /// </summary>
        private bool IsThemeDownloaded(BkgTheme theme)
        {
            // The default theme is built in and has nothing to download.
            if (theme.Type == ThemeType.Default)
            {
                return true;
            }

            var themePath = GetThemeDir(theme);

            var pics = theme.Images.Select(t => Path.Combine(themePath, t.ImageName));
            // All is true on an empty list, so a theme without images counts as downloaded.
            return pics.All(File.Exists);
        }

        private void SaveThemeToLocalSettings(BkgTheme theme)
        {
            // Saved at once, so GetCurrentTheme and later startups see the new type.
            AppServices.Settings.LocalSettings.BkgThemeType = theme.Type;
            AppServices.Settings.SaveLocalSettings();
        }

        /// <summary>
        /// Null when the saved type matches no server theme, which callers treat as the default.
        /// </summary>
        private BkgTheme GetCurrentTheme()
        {
            // Read installed theme
            var installedTheme = AppServices.Settings.LocalSettings.BkgThemeType;

            // Find the matching theme
            return AppServices.Settings.ServerSettings.BkgThemes.FirstOrDefault(o => o.Type == installedTheme);
        }
        #endregion
    }
}
