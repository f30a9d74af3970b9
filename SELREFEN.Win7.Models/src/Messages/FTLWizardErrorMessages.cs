/*
 * Message carrying a list of error strings for the FTL wizard.
 */
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Messages
{
    public class FTLWizardErrorMessages : MessageBase
    {
        public List<string> Messages { get; set; }
    }
}
