using System.Windows;
using System.Windows.Controls;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Settings.AppSettings
{
    public partial class AppSettings : BaseUserControl
    {
        /// <summary>
        /// Settings screen; the constructor only loads its XAML layout.
        /// </summary>
        public AppSettings()
        {
            this.InitializeComponent();
        }
    }
}
