/*
 * Message with a browser visibility flag, and a data-free first-time-launch message.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class BrowserDisplay : MessageBase
    {
        public bool IsVisible { get; set; }
    }

    public class FirstTimeLaunch : MessageBase
    {
    }
}
