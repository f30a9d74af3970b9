/*
 * Message carrying the URL to load into the base browser.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class RefreshBaseBrowser : MessageBase
    {
        public string BrowserUrl { get; set; }
    }
}
