/*
 * Data-free message signalling application shutdown.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class ShutDown : MessageBase
    {
    }
}
