namespace SELREFEN.Win7.Models.Maps
{
    /// <summary>
    /// FlattenedMap is 0 and so the default for MapImage.Type; RadarMask is 1.
    /// </summary>
    public enum MapLayerType
    {
        FlattenedMap = 0,
        RadarMask
    }
}
