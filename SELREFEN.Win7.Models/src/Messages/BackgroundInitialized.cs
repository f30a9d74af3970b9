/*
 * Data-free message type marking background initialization.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class BackgroundInitialized : MessageBase
    {
    }
}
