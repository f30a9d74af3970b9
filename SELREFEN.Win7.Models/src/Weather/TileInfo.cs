using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SELREFEN.Win7.Models.Weather
{
    /// <summary>
    /// Represents the tile (and bounded box locations) summary for a given location for the tile
    /// rendered in the top level scene
    /// </summary>
    public class TileInfo : AbstractModel
    {
        public TileInfo()
        {
            WxClass = WeatherClass.Observation;
        }

        /// <summary>
        /// Denormalized: validated point id db
        /// </summary>
        public string PointID
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the tile location
        /// </summary>
        public string TileName
        {
            get;
            set;
        }

        public double? Latitude
        {
            get;
            set;
        }

        public double? Longitude
        {
            get;
            set;
        }
        /// <summary>
        /// DateTime when the current conditions was last updated
        /// </summary>
        public DateTime? LSup
        {
            get;
            set;
        }


        /// <summary>
        /// Class image
        /// </summary>
        public WeatherClass WxClass
        {
            get;
            set;
        }

        /// <summary>
        /// Is there an ongoing severe alert
        /// </summary>
        public bool Severe
        {
            get;
            set;
        }

        /// <summary>
        /// Current Temperature
        /// </summary>
        public int? Temp
        {
            get;
            set;
        }

        /// <summary>
        /// QuadKey for partner app usage
        /// </summary>
        public string QuadKey
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Keeps input order; no duplicate check is made.
    /// </summary>
    public class TileInfoCollection : Collection<TileInfo>
    {
        public TileInfoCollection()
            : base()
        {
        }

        public TileInfoCollection(IEnumerable<TileInfo> infos)
        {
            foreach (var i in infos) { Add(i); }
        }
    }
}
