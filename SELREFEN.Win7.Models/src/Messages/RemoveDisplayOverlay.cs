/*
 * Data-free message asking for the display overlay to be removed.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class RemoveDisplayOverlay : MessageBase
    {
    }
}
