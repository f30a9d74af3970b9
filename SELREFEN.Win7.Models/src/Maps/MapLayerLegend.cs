using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Maps
{
    /// <summary>
    /// Represents an image on disk... to be displayed on maps
    /// </summary>
    public class MapImage
    {
        /// <summary>
        /// Effective datetime - for time-sensitive images
        /// </summary>
        public DateTime Effective
        {
            get;
            set;
        }

        /// <summary>
        /// Width of image
        /// </summary>
        public int Width
        {
            get;
            set;
        }

        /// <summary>
        /// Height of Image
        /// </summary>
        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// Value of 1-8 representing the zoom level of the loaded image
        /// </summary>
        public int Zoom
        {
            get;
            set;
        }

        /// <summary>
        /// Type of image: MapImageType to distinguish between flattened or masked maps
        /// </summary>
        public MapLayerType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Source url of the image file...
        /// </summary>
        public Uri ImageUrl
        {
            get;
            set;
        }
    }

    /// <summary>
    /// For grouping map images when they become available
    /// </summary>
    public class MapImageCollection : Collection<MapImage>
    {
    }

    /// <summary>
    /// Represents all the available map layers
    /// </summary>

    public class MapLayers
    {
        /// <summary>
        /// Every layer except WindSpeed and the Future layers is created empty here; those stay
        /// null until assigned.
        /// </summary>
        public MapLayers()
        {
            Clouds = new MapLayerInfoCollection();
            DewPoint = new MapLayerInfoCollection();
            FeelsLike = new MapLayerInfoCollection();
            EuroRad = new MapLayerInfoCollection();
            Radar = new MapLayerInfoCollection();
            Rain = new MapLayerInfoCollection();
            Satellite = new MapLayerInfoCollection();
            SatelliteRadar = new MapLayerInfoCollection();
            Snow = new MapLayerInfoCollection();
            Temp = new MapLayerInfoCollection();
            Traffic = new MapLayerInfoCollection();
            UV = new MapLayerInfoCollection();
        }

        public MapLayerInfoCollection Clouds
        {
            get;
            set;
        }

        public MapLayerInfoCollection DewPoint
        {
            get;
            set;
        }

        public MapLayerInfoCollection FeelsLike
        {
            get;
            set;
        }

        public MapLayerInfoCollection EuroRad
        {
            get;
            set;
        }

        public MapLayerInfoCollection Radar
        {
            get;
            set;
        }

        public MapLayerInfoCollection Rain
        {
            get;
            set;
        }

        public MapLayerInfoCollection Satellite
        {
            get;
            set;
        }

        public MapLayerInfoCollection SatelliteRadar
        {
            get;
            set;
        }

        public MapLayerInfoCollection Snow
        {
            get;
            set;
        }

        public MapLayerInfoCollection Temp
        {
            get;
            set;
        }

        public MapLayerInfoCollection Traffic
        {
            get;
            set;
        }

        public MapLayerInfoCollection UV
        {
            get;
            set;
        }

        public MapLayerInfoCollection WindSpeed
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureRadar
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureTemp
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureClouds
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureDewpoint
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureFeelsLike
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureRain
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureSatRad
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureSnow
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureUV
        {
            get;
            set;
        }

        public MapLayerInfoCollection FutureWindSpeed
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Collection of layer infos: with max and min zoom
    /// </summary>
    public class MapLayerInfoCollection : Collection<MapLayerInfo>
    {
        public MapLayerInfoCollection()
            : base()
        {
        }

        /// <summary>
        /// Contains uses MapLayerInfo.Equals, so a layer with the same Effective time as one
        /// already added is dropped and the first one kept.
        /// </summary>
        public MapLayerInfoCollection(IEnumerable<MapLayerInfo> layers)
        {
            foreach (var l in layers)
            {
                if (!this.Contains(l))
                    Add(l);
            }
        }

        /// <summary>
        /// MaxZoom and MinZoom are not set by the constructors and default to 0.
        /// </summary>
        public int MaxZoom
        {
            get;
            set;
        }

        public int MinZoom
        {
            get;
            set;
        }
    }

    public class MapLayerInfo
    {
        public DateTime? Effective
        {
            get;
            set;
        }

        public string UnixDate { get; set; }
        public bool? IsPast { get; set; }

        public bool IsForecastLayer { get; set; }

        public string TileSourceUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Based on effective
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // if passed value is null return false
            if (obj == null)
                return false;

            // if passed value is of other type return false
            if (this.GetType() != obj.GetType())
                return false;

            MapLayerInfo passedInfo = obj as MapLayerInfo;
            return (passedInfo.Effective == this.Effective);
        }

        public override int GetHashCode()
        {
            // Effective, as in Equals; a null Effective hashes to 0.
            return this.Effective.GetHashCode();
        }
    }
}
