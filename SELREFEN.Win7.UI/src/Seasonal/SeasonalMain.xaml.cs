/*
 * Hosts the active seasonal page: on each SeasonalPage message it builds an instance of the
 * requested control type and puts it alone in SeasonalHost. The subscription made in the
 * constructor lasts until Unloaded fires.
 */
using System;
using System.Windows;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.Seasonal
{
    public partial class SeasonalMain : BaseUserControl
    {
        public SeasonalMain()
        {
            this.InitializeComponent();
            this.Unloaded += this.OnUnLoaded;
            Messenger.Register<SeasonalPage>(this.OnSeasonalPage);
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= this.OnUnLoaded;
            Messenger.UnRegister<SeasonalPage>(this.OnSeasonalPage);
        }

        private void OnSeasonalPage(SeasonalPage msg)
        {
            // The type needs a public parameterless constructor; an instance that is not a
            // BaseUserControl leaves the host empty.
            object item = Activator.CreateInstance(msg.ControlType);

            //Remove all children
            this.SeasonalHost.Children.Clear();

            //Add children to host
            BaseUserControl ctrl = item as BaseUserControl;
            if (ctrl != null)
            {
                this.SeasonalHost.Children.Add(ctrl);
            }
        }
    }
}
