/*
 * Message carrying whether the FTL wizard may go to the next page.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class FTLWizardPageChange : MessageBase
    {
        public bool CanGoToNextPage { get; set; }

    }

    
}
