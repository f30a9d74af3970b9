/*
 * Message naming a control type and data for an FTL wizard page.
 */
using System;

namespace SELREFEN.Win7.Models.Messages
{
    public class FTLWizardPage : MessageBase
    {
        public Type ControlType { get; set; }
        public object DataParameter { get; set; }
    }
}
