/*
 * Data-free message type marking application initialization.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class AppInitialized : MessageBase
    {
    }
}
