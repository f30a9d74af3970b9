/*
 * Message carrying an updated set of map layers.
 */
using SELREFEN.Win7.Models.Maps;

namespace SELREFEN.Win7.Models.Messages
{
    public class MapLayersUpdated : MessageBase
    {
        public MapLayers Layers { get; set; }
    }
}
