/*
 * Shows the current launch-wizard page. On each FTLWizardPage message it builds the requested
 * control type by reflection and makes it the only child of WizardHost. It subscribes in the
 * constructor and unsubscribes when the control unloads.
 */
using System;
using System.Windows;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Services.Messaging;

namespace SELREFEN.Win7.UI.Controls.LaunchWizard
{
    public partial class FTLWizard : BaseUserControl
    {
        public FTLWizard()
        {
            InitializeComponent();
            Unloaded += OnUnLoaded;
            Messenger.Register<FTLWizardPage>(OnFTLWizardPage);
        }

        private void OnFTLWizardPage(FTLWizardPage msg)
        {
            if (msg.DataParameter == null)
            {
                // ControlType needs a public parameterless constructor. The host is cleared first,
                // so a result that is not a BaseUserControl leaves it empty.
                object controlInstance = Activator.CreateInstance(msg.ControlType);
                WizardHost.Children.Clear();

                var baseControl = controlInstance as BaseUserControl;
                if (baseControl != null)
                {
                    WizardHost.Children.Add(baseControl);
                }
            }
            else
            {
                // DataParameter is passed as the only constructor argument, as in
                // ThirdPartyOffers(Product).
                object controlInstance = Activator.CreateInstance(msg.ControlType, new object[] {msg.DataParameter});
                WizardHost.Children.Clear();

                var baseControl = controlInstance as BaseUserControl;
                if (baseControl != null)
                {
                    WizardHost.Children.Add(baseControl);
                }
            }
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing here stops pages being built for a control that has left the tree.
            Unloaded -= OnUnLoaded;

            Messenger.UnRegister<FTLWizardPage>(OnFTLWizardPage);
        }
    }
}
