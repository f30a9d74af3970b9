/*
 * Data-free message asking for settings to be shown.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class ShowSettings : MessageBase
    {
    }
}
