/*
 * Data-free message asking for the main window to be shown.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class ShowMainWindow : MessageBase
    {
    }
}
