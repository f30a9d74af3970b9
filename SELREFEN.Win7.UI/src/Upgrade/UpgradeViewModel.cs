using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Now;

namespace SELREFEN.Win7.UI.Controls.Upgrade
{
    /// <summary>
    /// Shows the server's current version; Upgrade starts the installer, and Later, offered only
    /// when the upgrade is not forced, goes back to the Now page.
    /// </summary>
    public class UpgradeViewModel : BaseViewModel
    {
        public string Version { get; private set; }

        public bool AllowOverride { get; private set; }

        public RelayCommand UpgradeCmd
        {
            get { return new RelayCommand(() => AppServices.Installer.StartUpgrade()); }
        }

        public RelayCommand LaterCmd
        {
            get { return new RelayCommand(() => Messenger.Send(new ChangeMainWindow { ControlType = typeof(NowCtrl), ShowHeader = false })); }
        }

        public override void Load()
        {
            var v = AppServices.Settings.ServerSettings.CurrentVersion;
            Version = v == null ? string.Empty : string.Format("Version {0}.{1}.{2}", v.Major, v.Minor, v.Build);
            AllowOverride = DataParameter is bool && (bool)DataParameter;
        }
    }
}
