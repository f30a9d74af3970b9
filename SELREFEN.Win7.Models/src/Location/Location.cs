/*
 * Describes one place: a key, region codes, coordinates, a time zone offset and name parts.
 * Equality and hashing go by Key alone, so two instances with the same key count as the same place
 * in collections. Each instance builds five fixed latitude/longitude boxes in its constructor, and
 * the In... methods test the current Latitude and Longitude against them through
 * CoordinateRect.Encloses. It also formats display names, derives local time from TZ and builds
 * map tile URLs with culture-fixed numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Models.Location
{
    public class Location : AbstractModel
    {
        /// <summary>
        /// Bounding boxes for the region checks; readonly, so they are set once per instance in the
        /// constructor and not changed after.
        /// </summary>
        readonly CoordinateRect centralAmericaRect;
        readonly CoordinateRect europeRect;
        readonly CoordinateRect lower48StatesUSARect;
        readonly CoordinateRect northAmericaRect;
        readonly CoordinateRect southAmericaRect;
        
        public Location()
        {     
            // Each box is given by its top-left (north-west) and bottom-right (south-east) corner.
            // The boxes overlap, for example central America spans latitudes 6.3 to 33.3 and north
            // America 7.7 to 70.7, so one place can pass several In... checks.
            Coordinate centralAmericaTopLeft = new Coordinate { Latitude = 33.284619968887675, Longitude = -136.23046875 };
            Coordinate centralAmericaBottomRight = new Coordinate { Latitude = 6.315298538330033, Longitude = -53.26171875 };
            centralAmericaRect = new CoordinateRect(centralAmericaTopLeft, centralAmericaBottomRight);
            
            Coordinate europeTopLeft = new Coordinate {Latitude = 71.965388, Longitude = -22.5};
            Coordinate europeBottomRight = new Coordinate {Latitude = 33.72434, Longitude = 42.1875};
            europeRect = new CoordinateRect(europeTopLeft,europeBottomRight);

            Coordinate lower48StatesTopLeft = new Coordinate {Latitude = 50.176898, Longitude = -133.066406};
            Coordinate lower48StatesBottomRight = new Coordinate { Latitude = 21.616579, Longitude = -50.449219 };
            lower48StatesUSARect = new CoordinateRect(lower48StatesTopLeft,lower48StatesBottomRight);

            Coordinate northAmericaTopLeft = new Coordinate { Latitude = 70.728979, Longitude = -173.671875 };
            Coordinate northAmericaBottomRight = new Coordinate { Latitude = 7.710992, Longitude = -57.304687 };
            northAmericaRect = new CoordinateRect(northAmericaTopLeft,northAmericaBottomRight);

            Coordinate southAmericaTopLeft = new Coordinate { Latitude = 11.178401873711785, Longitude = -89.296875 };
            Coordinate southAmericaBottomRight = new Coordinate { Latitude = -58.81374171570779, Longitude = -26.71875 };
            southAmericaRect = new CoordinateRect(southAmericaTopLeft,southAmericaBottomRight);

            // An empty Key lets Equals and GetHashCode work before a key is assigned; all keyless
            // locations compare equal to each other.
            WxClass = WeatherClass.Observation;
            Key = string.Empty;

        }

        public string Key { get; set; }
        public int Type { get; set; }
        public string TypeDescription { get; set; }
        public string CountryCode { get; set; }
        public WeatherClass WxClass { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Elevation { get; set; }
        /// <summary>
        /// Offset from UTC in hours, which may be fractional; LocalTime adds it.
        /// </summary>
        public double TZ { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public int ForecastID { get; set; }
        public string ObsID { get; set; }
        public int? DmaID { get; set; }
        public string RGN4 { get; set; }
        public string RGN9 { get; set; }
        public string ZipCode { get; set; }
        public string ParentLocation { get; set; }
        public string ClaritasId { get; set; }
        public DateTime LocalTime
        {
            get
            {
                // Current UTC time shifted by TZ hours: at 15:00 UTC with TZ -5 this gives 10:00.
                // The result still carries DateTimeKind.Utc, and it is recomputed on every read.
                return DateTime.Now.ToUniversalTime().AddHours(TZ);
            }
        }

        public string FormattedName
        {
            get
            {
                // US places show "City, State", or "City, Country" when State is "*".
                if (CountryCode == "US")
                    return String.Format("{0}, {1}", City, State == "*" ? Country : State);
                else
                {
                    // Elsewhere an empty, "*" or one-character State is replaced by Country, so
                    // City "Paris", State "*", Country "France" gives "Paris, France".
                    if (String.IsNullOrEmpty(State) || State == "*" || State.Length == 1)
                        return String.Format("{0}, {1}", City, Country);
                    else
                        return String.Format("{0}, {1}", City, State == "*" ? Country : State);
                }
            }
        }

        public string NameUppercase
        {
            get
            {
                // Upper-cases with the current culture's rules.
                return this.Name.ToUpper();
            }
        }

        public Coordinate Coordinates
        {
            // Builds a fresh Coordinate on each read from the current Latitude and Longitude, so
            // values read earlier do not follow later changes.
            get { return new Coordinate { Latitude = Latitude, Longitude = Longitude }; }
        }

        public string NickName { get; set; }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, then compares only Key; names, coordinates and
            // other fields are ignored.
            if (obj == null || GetType() != obj.GetType())
                return false;
            Location other = obj as Location;
            return other.Key == Key;
        }

        public override int GetHashCode()
        {
            // Hashes the same field Equals compares, so equal locations hash alike.
            return Key.GetHashCode();
        }

        public bool InNorthAmerica()
        {
            return northAmericaRect.Encloses(Coordinates);
        }

        public bool InCentralAmerica()
        {
            return centralAmericaRect.Encloses(Coordinates);
        }

        public bool InSouthAmerica()
        {
            return southAmericaRect.Encloses(Coordinates);
        }

        public bool InEurope()
        {
            return europeRect.Encloses(Coordinates);
        }

        public bool InLower48States()
        {
            return lower48StatesUSARect.Encloses(Coordinates);
        }

        public bool InAmericanContinents()
        {
            // Checks north, then central, then south and stops at the first box that encloses the
            // point.
            return (InNorthAmerica() || InCentralAmerica() || InSouthAmerica());
        }

        public string GetRegionDescription()
        {
            // Maps a two-letter RGN9 code to a lowercase region word; any other code, null
            // included, gives an empty string.
            switch(RGN9)
            {
                case "ne":
                    return "northeast";
                case "ec":
                    return "eastcentral";
                case "se":
                    return "southeast";
                case "nc":
                    return "northcentral";
                case "cn":
                    return "central";
                case "sc":
                    return "southcentral";
                case "nw":
                    return "northwest";
                case "wc":
                    return "westcentral";
                case "sw":
                    return "southwest";
                default:
                    return string.Empty;
            }
        }

        public string GetMapTileImage(string mapServerUrl, int height, int width, int zoom, string layer, bool showLogo)
        {
            // Latitude and Longitude go through NFI so the query uses the en-US decimal point
            // instead of the current culture's separator; showLogo fills both logo and baseLogo as
            // "True" or "False", e.g.
            // mapServerUrl?lat=40.5&lng=-74.25&h=256&w=256&zoom=8&layers=radar&ts=false&logo=False&baseLogo=False.
            return string.Format("{0}?lat={1}&lng={2}&h={3}&w={4}&zoom={5}&layers={6}&ts=false&logo={7}&baseLogo={7}",
                mapServerUrl,Latitude.ToString(AbstractModel.NFI),Longitude.ToString(AbstractModel.NFI), height, width, zoom, layer, showLogo);
        }

        public string GetMapTileImage(string mapServerUrl, int height, int width, int zoom, string layer)
        {
            // Same query with logo and baseLogo fixed to lowercase "true", where the other
            // overload writes "True" or "False".
            return string.Format("{0}?lat={1}&lng={2}&h={3}&w={4}&zoom={5}&layers={6}&ts=false&logo=true&baseLogo=true",
                mapServerUrl, Latitude.ToString(AbstractModel.NFI), Longitude.ToString(AbstractModel.NFI), height, width, zoom, layer);
        }
    }

    /// <summary>
    /// Plain list of locations; the copying constructor and AddRange append each item in order and
    /// keep duplicates.
    /// </summary>
    public class LocationCollection : Collection<Location>
    {
        public LocationCollection()
        {
        }
        public LocationCollection(IEnumerable<Location> locs)
        {
            foreach (Location l in locs)
            {
                Add(l);
            }
        }
        public void AddRange(IEnumerable<Location> locs)
        {
            foreach(Location l in locs)
            {
                Add(l);
            }
        }
    }
    /// <summary>
    /// Observable, so bound views are told when location types are added or removed.
    /// </summary>
    public class LocationTypeCollection : ObservableCollection<LocationType>
    {
    }
}
