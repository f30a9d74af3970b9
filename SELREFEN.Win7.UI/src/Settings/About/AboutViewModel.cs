using System.Diagnostics;
using System.Reflection;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;
using SELREFEN.Win7.UI.Controls.Browser;

namespace SELREFEN.Win7.UI.Controls.Settings.About
{
    public class AboutViewModel : BaseViewModel
    {
        string privacyURL = @"http://www.forecast.example/common/home/privacy.html";
        string legalURL = @"http://www.forecast.example/common/home/legal.html";

        public RelayCommand ShowNavigationCmd
        {
            get { return new RelayCommand(this.ShowNavigation); }
        }

        public string AppName { get; set; }

        public string Version { get; set; }

        public string CopyRight { get; set; }

        public string Company { get; set; }

        public override void Load()
        {
            base.Load();
            this.AppName = "Skyline Forecast App";
            this.Version = "Version " +  Assembly.GetEntryAssembly().GetName().Version;
            this.CopyRight = "CopyRight © 2014";
            this.Company = "Skyline Forecast Inc.";
        }

        private void ShowNavigation(object navigate)
        {
            // The parameter is matched case-insensitively; values other than PRIVACY and
            // TERMSCONDITION do nothing.
            switch (navigate.ToString().ToUpper())
            {
                case "PRIVACY":
                    Process.Start("iexplore.exe",privacyURL);
                    break;
                case "TERMSCONDITION":
                    Process.Start("iexplore.exe", legalURL);
                    break;
            }            
        }

        /// <summary>
        /// Asks the main window to show a full-screen browser with header, footer, body and ad
        /// hidden, passing the URL as its data parameter.
        /// </summary>
        private void SendURL(string url)
        {
            Messenger.Send(new ChangeMainWindow
                {
                    ControlType = typeof (DisplayBrowser),
                    IsFullScreen = true,
                    ShowAd = false,
                    ShowBody = false,
                    ShowFooter = false,
                    ShowHeader = false,
                    DataParameter = url
                });
        }
    }
}
