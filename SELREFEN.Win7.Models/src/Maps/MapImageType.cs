namespace SELREFEN.Win7.Models.Maps
{
    /// <summary>
    /// FlattenedMap is 0 and so the default; RadarMask is 1.
    /// </summary>
    public enum MapImageType
    {
        FlattenedMap = 0,
        RadarMask
    }
}
