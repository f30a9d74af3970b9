/*
 * Message carrying map layer info for an animation.
 */
using SELREFEN.Win7.Models.Maps;

namespace SELREFEN.Win7.Models.Messages
{
    public class MapAnimationInfo : MessageBase
    {
        public MapLayerInfo Info { get; set; }
    }
}
