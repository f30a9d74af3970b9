/*
 * Message carrying whether the overlay is visible.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class OverlayVisibilityChanged : MessageBase
    {
        public bool IsVisible { get; set; }
    }
}
