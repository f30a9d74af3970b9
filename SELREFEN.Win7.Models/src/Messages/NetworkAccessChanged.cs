/*
 * Message carrying network availability; IsEnabled defaults to true when constructed.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class NetworkAccessChanged : MessageBase
    {
        public NetworkAccessChanged()
        {
            IsEnabled = true;
        }
        public bool IsEnabled { get; set; }
    }
}
