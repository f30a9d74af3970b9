// Stand-in for the vendor's WPF map control (Microsoft.Maps.MapControl.WPF), which is not served
// here. It holds only the types and members MapLayerManager and MapsMain use. It draws no map:
// the tile layers and pushpins are kept as plain children, and the view is a centre and a zoom.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class TileSource
    {
        public TileSource()
        {
        }

        public TileSource(string uriFormat)
        {
            UriFormat = uriFormat;
        }

        public string UriFormat { get; set; }
    }

    public class MapTileLayer : Grid
    {
        public TileSource TileSource { get; set; }
    }

    public class Pushpin : ContentControl
    {
        public Location Location { get; set; }
    }

    public class Map : ContentControl
    {
        private readonly Grid surface = new Grid();

        public Map()
        {
            Content = surface;
            Center = new Location();
            ZoomLevel = 1;
        }

        public UIElementCollection Children
        {
            get { return surface.Children; }
        }

        public Location Center { get; set; }

        public double ZoomLevel { get; set; }

        /// <summary>
        /// A flat projection around Center: 360 degrees span 256 pixels at zoom 0, halved per level.
        /// </summary>
        public Location ViewportPointToLocation(Point viewportPoint)
        {
            var degreesPerPixel = 360 / (256 * Math.Pow(2, ZoomLevel));
            return new Location(Center.Latitude - (viewportPoint.Y - ActualHeight / 2) * degreesPerPixel,
                                Center.Longitude + (viewportPoint.X - ActualWidth / 2) * degreesPerPixel);
        }
    }
}
