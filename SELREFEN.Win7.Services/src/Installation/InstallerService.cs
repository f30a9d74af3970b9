/*
 * Handles the app's self-upgrade, launches of the products queued in InstallFtlProducts, and its
 * Run-key startup entry. On AppInitialized it finishes a pending upgrade and then compares
 * versions; StartUpgrade lists upgrade.bat plus the manifest files, downloads them into an upgrade
 * folder beside the executable, sets IsUpgrading, runs the batch file and shuts down, so the next
 * launch sees the flag. Queued products are launched one at a time by a one-minute timer, each
 * getting about two ticks to show up as installed before the next is tried.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;
using SELREFEN.Win7.Models.Messages;
using System.IO;
using System.Windows.Forms;
using SELREFEN.Win7.Services.Download;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.Services.Registry;
using SELREFEN.Win7.Services.Offers;
using SELREFEN.Win7.Models.Installation;
using SELREFEN.Win7.Models.Offers;
using SELREFEN.Win7.Models.Metrics;
using System.Threading.Tasks;

namespace SELREFEN.Win7.Services.Installation
{
    public class InstallerService : IAppService
    {
        public ProductCollection InstallFtlProducts { get; set; }
        private const string StartupRegSubKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// Static, so shared by every instance: 0 means the head product was not launched yet, 1
        /// means it was just launched, and each tick adds one until 3 drops it.
        /// </summary>
        private static int timerCount = 0;
        /// <summary>
        /// Null until BeginFtlThirdPartyProdInstall runs, which StopTimerFtlThirdPartyInstall
        /// allows for.
        /// </summary>
        private DispatcherTimer timerFtlThirdPartyProdInstall;

        public void Start()
        {
            // Stop must unregister this same handler.
            Messenger.Register<AppInitialized>(OnAppInit);

            //FTL third party freeware iinstaller
            InstallFtlProducts = new ProductCollection();
        }

        public void Stop()
        {
            Messenger.UnRegister<AppInitialized>(OnAppInit);
        }

        private void OnAppInit(AppInitialized msg)
        {
            if (AppServices.Settings.LocalSettings.IsUpgrading)
            {
                AppServices.Metrics.SendBeacon(BeaconType.LaunchAfterUpgrade);

                // The flag is cleared and saved before the blocking MessageBox, so the beacon and
                // notice belong to this launch only.
                AppServices.Settings.LocalSettings.IsUpgrading = false;
                AppServices.Settings.SaveLocalSettings();
                
                var finishUpgrade =
                    string.Format("Desktop Weather has been upgraded to the latest version {0}.", AppServices.Settings.ServerSettings.CurrentVersion);

                MessageBox.Show(finishUpgrade);
            }

            CheckForUpgrade();
        }

        /// <summary>
        /// Trace from timerCount 0: the first tick launches the head (count 1), the second makes it
        /// 2, the third makes it 3, which drops the head and launches the next. A head already seen
        /// as installed is dropped at once.
        /// </summary>
        private void TimerFtlThirdPartyProdInstallTick(object sender, EventArgs e)
        {
            if (this.InstallFtlProducts.Count > 0)
            {
                // Counting starts only after a launch; at 0 the head has not been started.
                if (timerCount > 0)
                    timerCount++;

                OfferProvider offProv = new OfferProvider();
                // An installed head is dropped without waiting, even if it was never launched
                // here.
                if (offProv.IsProductInstalledAlready(this.InstallFtlProducts[0]))
                {
                    this.InstallFtlProducts.Remove(this.InstallFtlProducts[0]);
                    this.InitializeFtlThirdPartyInstallProduct();
                }
                else
                {
                    if (timerCount == 3)
                    {
                        this.InstallFtlProducts.Remove(this.InstallFtlProducts[0]);
                        this.InitializeFtlThirdPartyInstallProduct();
                    }
                    if (timerCount == 0)
                        this.InitializeFtlThirdPartyInstallProduct();
                }
            }
            else
            {
                this.StopTimerFtlThirdPartyInstall();
            }
        }
        
        public void CheckForUpgrade()
        {
            try
            {
                // No upgrade is offered until IsFTLWizardCompleted is set.
                if (!AppServices.Settings.LocalSettings.IsFTLWizardCompleted) return;
                // Only equality is tested, so any version difference, older or newer, counts as an
                // upgrade.
                if (AppServices.Settings.ServerSettings.CurrentVersion.Equals(Assembly.GetEntryAssembly().GetName().Version)) return;

                if (AppServices.Settings.ServerSettings.ForceUpgrade)
                {
                    // In this branch AllowOverride is always false.
                    Messenger.Send(new ShowForcedUpgrade { AllowOverride = !AppServices.Settings.ServerSettings.ForceUpgrade});
                }
                else
                {
                    // The lambda reads ForceUpgrade again when the notification invokes it, so
                    // AllowOverride reflects the setting at that moment.
                    AppServices.Notifications.DispatchUpgradeMsg(() => Messenger.Send(new ShowForcedUpgrade { AllowOverride = !AppServices.Settings.ServerSettings.ForceUpgrade }));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it or observe its exceptions; each failed
        /// precondition returns silently.
        /// </summary>
        public async void StartUpgrade()
        {
            if (string.IsNullOrEmpty(AppServices.Settings.ServerSettings.UpgradeBatUrl) || string.IsNullOrEmpty(AppServices.Settings.ServerSettings.UpgradeManifestUrl)) 
                return;

            // Get installer files from the server
            var files = await BuildInstallerFiles().ConfigureAwait(false);
            // Null means the manifest could not be fetched or parsed.
            if (files == null || files.Count == 0) return;

            // Build a download collection
            var batFiles = new DownloadService.BatchFileCollection();
            
            // Install folder
            string installPath = Path.GetDirectoryName(Application.ExecutablePath);
            if(installPath == null) return;

            // Files go to an upgrade subfolder of the executable's folder, created on first use.
            string upgradePath = Path.Combine(installPath, "upgrade");
            var isUpgradeDirectoryExist = Directory.Exists(upgradePath);
            if (!isUpgradeDirectoryExist)
                Directory.CreateDirectory(upgradePath);

            foreach (ManifestFile file in files)
            {
                // A nameless file, or one resolving outside the upgrade folder such as ..\x.exe,
                // aborts the whole upgrade rather than skipping that file.
                if (string.IsNullOrEmpty(file.FileName)) return;
                string targetPath = Path.Combine(upgradePath, file.FileName);
                if (!IsInsideFolder(upgradePath, targetPath)) return;

                batFiles.Add(new DownloadService.BatchFile
                {
                    SourceUrl = file.ServerUrl,
                    TargetPath = targetPath
                });
            }

            // The callback acts only on the FileCompleted state and ignores all others.
            AppServices.FileDownloader.DownloadFile("Installer", batFiles, (o) =>
            {
                if (o.State != DownloadService.DownloadState.FileCompleted) return;

                Environment.CurrentDirectory = upgradePath;
                // Saved before upgrade.bat starts, so OnAppInit on the next launch sees it and
                // reports the finished upgrade.
                AppServices.Settings.LocalSettings.IsUpgrading = true;
                AppServices.Settings.SaveLocalSettings();
                
                var startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WorkingDirectory = upgradePath,
                    FileName = Path.Combine(upgradePath, "upgrade.bat") // Assumes that upgrade.bat is the first file in the manifest.
                };

                var process = new Process {StartInfo = startInfo};
                process.Start();
                    
                AppServices.Metrics.SendBeacon(BeaconType.ApplicationExit);
                Messenger.Send(new ShutDown());
            });
        }

        private async Task<ManifestFileCollection> BuildInstallerFiles()
        {
            var files = new ManifestFileCollection();
            // upgrade.bat always comes first, ahead of the manifest's files.
            files.Add(new ManifestFile { ServerUrl = AppServices.Settings.ServerSettings.UpgradeBatUrl, FileName = "upgrade.bat" });

            var provider = new InstallerProvider();
            var upgradeManifest = await provider.GetUpgradeManifest().ConfigureAwait(false);
            if (upgradeManifest == null)
                return null;

            foreach (ManifestFile file in upgradeManifest.ManifestFiles)
            {
                files.Add(new ManifestFile
                {
                    ServerUrl = file.ServerUrl,
                    FileName = file.FileName
                });
            }
            return files;
        }

        public void BeginFtlThirdPartyProdInstall()
        {
            this.timerFtlThirdPartyProdInstall = new DispatcherTimer();
            // 60000 ms, one minute between ticks.
            this.timerFtlThirdPartyProdInstall.Interval = new TimeSpan(0, 0, 0, 0, 60000);
            this.timerFtlThirdPartyProdInstall.Tick += new EventHandler(this.TimerFtlThirdPartyProdInstallTick);
            this.timerFtlThirdPartyProdInstall.Start();
        }

        private void InitializeFtlThirdPartyInstallProduct()
        {
            // Install FTL freeware third party products if available
            // init timerCount var 
            if (this.InstallFtlProducts.Count > 0)
            {
                // Resetting then incrementing leaves timerCount at 1, marking the head as
                // launched.
                timerCount = 0;
                timerCount++;
                this.InstallFTLThirdPartyProduct(this.InstallFtlProducts[0]);
            }
            else
                this.StopTimerFtlThirdPartyInstall();
        }

        private void InstallFTLThirdPartyProduct(Product p)
	    {
            // Installers are looked up in DiskStorageFolder beside the executable; an empty or
            // escaping file name returns without launching.
            String installPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), DiskStorageHelper.DiskStorageFolder);
            String fileName = p.FirstTimeInstall.LocalFileName;
            if (String.IsNullOrEmpty(fileName))
                return;
            String filePath = Path.Combine(installPath, fileName);
            if (!IsInsideFolder(installPath, filePath))
                return;
            String installCmdLineParams = p.FirstTimeInstall.CmdLineParams;

            if (!String.IsNullOrEmpty(installCmdLineParams))
                Process.Start(filePath, installCmdLineParams);
            else
                Process.Start(filePath);
	    }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        private void StopTimerFtlThirdPartyInstall()
        {
            if (this.timerFtlThirdPartyProdInstall != null)
                this.timerFtlThirdPartyProdInstall.Stop();
        }

        public void MakeAsStartupApp(bool makeAsStartupApp)
        {
            var appPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Path.GetFileName(Application.ExecutablePath));

            if (makeAsStartupApp)
            {
                // Writes the executable path as a value named after Application.ProductName under
                // the current user's Run key, which Windows reads at logon.
                RegistryHelper.SetToRegistry("HKEY_CURRENT_USER", StartupRegSubKey, Application.ProductName, appPath);
            }
            else
            {
                RegistryHelper.RemoveKeyFromRegistry("HKEY_CURRENT_USER", StartupRegSubKey, Application.ProductName);
            }
        }

        /// <summary>
        /// Each removal has its own try, so a failure on the first still lets the second run.
        /// </summary>
        public void UnRegisterLegacyApps()
        {
            // Shows up in startup tab in task manager - old name
            try
            {
                RegistryHelper.RemoveKeyFromRegistry("HKEY_CURRENT_USER", StartupRegSubKey, "DW6");
            }
            catch
            {
            }

            // Shows up in startup tab in task manager - old name
            try
            {
                RegistryHelper.RemoveKeyFromRegistry("HKEY_CURRENT_USER", StartupRegSubKey, "DW7");
            }
            catch
            {
            }
        }
    }
}
