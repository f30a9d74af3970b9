/*
 * Empty abstract base type that every message class here derives from.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public abstract class MessageBase
    {
    }
}
