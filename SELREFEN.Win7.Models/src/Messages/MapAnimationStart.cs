/*
 * Data-free message asking map animation to start.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class MapAnimationStart : MessageBase
    {
    }
}
