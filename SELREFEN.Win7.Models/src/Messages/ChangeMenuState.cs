/*
 * Message carrying whether the menu should be enabled.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class ChangeMenuState : MessageBase
    {
        public bool IsEnabled { get; set; }
    }
}
