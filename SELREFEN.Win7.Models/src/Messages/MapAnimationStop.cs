/*
 * Data-free message asking map animation to stop.
 */
namespace SELREFEN.Win7.Models.Messages
{
    public class MapAnimationStop : MessageBase
    {
    }
}
