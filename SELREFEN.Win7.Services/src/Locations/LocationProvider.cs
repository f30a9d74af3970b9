/*
 * Searches for, looks up and saves weather locations. LocationSearch asks the location-list
 * service first and falls back to a geocoder, whose coordinate hits are each resolved through the
 * coordinate lookup. Every web method builds a query URL from Configuration and the current UI
 * culture, downloads it with DownloadString, and turns the XML into Location objects through
 * BuildLocations or BuildLocation. On any exception every one of them removes its URL from
 * CacheUtil and returns an empty collection or null, so callers see a failure the same way as no
 * results. Saved and viewing locations are read from and written to isolated storage under two
 * fixed file names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Weather;

namespace SELREFEN.Win7.Services.Locations
{
    /// <summary>
    /// Provides access to and maintains locations.
    /// </summary>
    public class LocationProvider : AbstractDataProvider
    {
        /// <summary>
        /// Each getter reads under the same name its store method writes, so renaming one constant
        /// leaves earlier saved data unread.
        /// </summary>
        private const string SavedLocPath = "SavedLocations.json";
        private const string ViewingLocPath = "ViewingLocation.json";
        /// <summary>
        /// Holds one geocoder result as read by BuildBingCoordinates; Coord stays null when the
        /// result has no Point element.
        /// </summary>
        private class BingLocation
        {
            public Coordinate Coord { get; set; }
            public string Name { get; set; }
            public string Locality { get; set; }
            public string Type { get; set; }
            public string AdminDistrict { get; set; }
            public string PostalCode { get; set; }
        }
        private class BingLocationCollection : Collection<BingLocation>
        {
            public BingLocationCollection()
            {
            }
            /// <summary>
            /// Copying the sequence here runs the deferred LINQ query once, at construction, rather
            /// than on each later enumeration.
            /// </summary>
            public BingLocationCollection(IEnumerable<BingLocation> locs)
            {
                foreach (var loc in locs)
                {
                    this.Add(loc);
                }
            }
        }

        /// <summary>
        /// The base address already carries a query string, so BingLocationSearch appends its
        /// parameters with "&amp;" instead of "?".
        /// </summary>
        private const string BingLocationServer = "http://dev.virtualearth.net/REST/v1/Locations?output=xml";

        /// <summary>
        /// Both searches turn failures into empty collections, so the geocoder fallback runs both
        /// when the first service finds nothing and when its request or parse fails.
        /// </summary>
        public async Task<LocationCollection> LocationSearch(string searchValue)
        {
            LocationCollection colloc = await Ds2LocationSearch(searchValue).ConfigureAwait(false);

            if (colloc.Count == 0)
            {
                colloc = await BingLocationSearch(searchValue).ConfigureAwait(false);
            }

            return colloc;
        }

        /// <summary>
        /// Returns the parsed location list, or one location fetched by treating cityName as a key
        /// when the list is empty, or an empty collection on any exception.
        /// </summary>
        public async Task<LocationCollection> Ds2LocationSearch(string cityName)
        {
            var colLocation = new LocationCollection();

            var culture = CultureInfo.CurrentUICulture;

            // The server address is joined straight to "locsearch/", so it must end with a path
            // separator; cityName goes in as given, and a UI culture of en-US gives locale=en.
            var uri = string.Format
            (
                "{0}locsearch/{1}.xml?key={2}&locale={3}",
                Configuration.DS2ServerAddress, // {0}
                cityName, // {1}
                Configuration.DS2ApiKey, // {2}
                culture.TwoLetterISOLanguageName // {3}
            );

            try
            {
                var serviceResponse = await DownloadString(new Uri(uri)).ConfigureAwait(false);

                var colDoc = XDocument.Parse(serviceResponse);

                colLocation = BuildLocations(colDoc);  //Pipeline DS returns location list XML for locsearch

                // A search text that yields no list is retried as a location key through
                // GetLocation(string), whose null on failure leaves the collection empty.
                if (colLocation.Count == 0)
                {
                    //Load with an actual location if no location list results
                    Location location = await GetLocation(cityName).ConfigureAwait(false);
                    if (location != null)
                    {
                        colLocation.Add(location); 
                    }
                }

                

                return colLocation;
            }
            catch
            {
                // The URL's CacheUtil key is removed before the empty result is returned.
                CacheUtil.RemoveKey(uri);
                return new LocationCollection();
            }
        }

        /// <summary>
        /// Geocodes the search text, then resolves each hit with coordinates into a full Location
        /// through GetLocation(double, double).
        /// </summary>
        public async Task<LocationCollection> BingLocationSearch(string searchValue)
        {
            var retvalLoc = new LocationCollection();

            var culture = CultureInfo.CurrentUICulture;

            // Unlike the other requests, this one sends the full culture name, so en-US is sent as
            // "en-US" rather than "en".
            var uri = string.Format
            (
                "{0}&query={1}&key={2}&culture={3}",
                BingLocationServer, // {0}
                searchValue, // {1}
                Configuration.BingApiKey, // {2}
                culture.Name // {3}
            );

            try
            {
                var serviceResponse = await DownloadString(new Uri(uri)).ConfigureAwait(false);

                // A null download returns empty before XDocument.Parse is reached.
                if (serviceResponse == null)
                {
                    return new LocationCollection();
                }

                var doc = XDocument.Parse(serviceResponse);

                var allCoordinates = BuildBingCoordinates(doc);

                foreach (var coordinate in allCoordinates)
                {
                    // A result without a point has a null Coord, and one with an unparsable
                    // coordinate a null latitude or longitude; both are skipped. The weather data
                    // service needs both values to resolve the place.
                    if (coordinate.Coord == null || coordinate.Coord.Latitude == null || coordinate.Coord.Longitude == null) continue;

                    // Lookups are awaited one at a time, so n geocoder hits cost n further
                    // requests, and results keep the geocoder's order.
                    var builtLocation = await GetLocation(coordinate.Coord.Latitude.Value, coordinate.Coord.Longitude.Value).ConfigureAwait(false);

                    if (builtLocation != null)
                    {
                        // The type from the coordinate lookup is replaced with the geocoder's
                        // entity type for the hit.
                        builtLocation.TypeDescription = coordinate.Type;
                        retvalLoc.Add(builtLocation);
                    }
                }

                return retvalLoc;
            }
            catch
            {
                // shouldn't be null cached
                CacheUtil.RemoveKey(uri);
                return new LocationCollection();
            }
        }

        /// <summary>
        /// Retrieves a location by loc key from the web service.
        /// </summary>
        /// <param name="key">The DS key for the location.</param>
        public async Task<Location> GetLocation(string key)
        {
            // Only the language part of the UI culture is sent, for example "fr" for fr-CA.
            var culture = CultureInfo.CurrentUICulture;

            var uri = string.Format
            (
                "{0}loc/{1}.xml?key={2}&locale={3}",
                Configuration.DS2ServerAddress, // {0}
                key, // {1}
                Configuration.DS2ApiKey, // {2}
                culture.TwoLetterISOLanguageName // {3}
            );

            try
            {
                var serviceResponse = await DownloadString(new Uri(uri)).ConfigureAwait(false);

                var doc = XDocument.Parse(serviceResponse);

                // BuildLocation keeps only the first location element, so a reply with several
                // yields just one.
                return BuildLocation(doc); //Pipeline DS returns Location XML for loc
            }
            catch
            {
                CacheUtil.RemoveKey(uri);
                // A failure yields null, so callers that test for null find no location.
                return null;
            }
        }

        /// <summary>
        /// Retrieves a location by geo-coordinates from the web service.
        /// </summary>
        /// <param name="latitude">The latitude of the location.</param>
        /// <param name="longitude">The longitude of the location.</param>
        public async Task<Location> GetLocation(double latitude, double longitude)
        {
            var culture = CultureInfo.CurrentUICulture;

            // Latitude and longitude are written with NFI so the query text does not depend on the
            // current culture's number format.
            var uri = string.Format
            (
                "{0}loc/get.xml?key={1}&lat={2}&lng={3}&locale={4}",
                Configuration.DS2ServerAddress, // {0}
                Configuration.DS2ApiKey, //{1}
                latitude.ToString(NFI), //{2}
                longitude.ToString(NFI), //{3}
                culture.TwoLetterISOLanguageName // {4}
            );

            try
            {
                var serviceResponse = await DownloadString(new Uri(uri)).ConfigureAwait(false);

                var doc = XDocument.Parse(serviceResponse);

                return BuildLocation(doc);
            }
            catch
            {
                CacheUtil.RemoveKey(uri);
                // As with the key lookup, a failure returns null, and the geocoder fallback skips it.
                return null;
            }
        }

        public async Task<LocationCollection> GetHyperLocations(string key, LocationType type)
        {
            var culture = CultureInfo.CurrentUICulture;
            // The LocationType is sent as its integer value, not its name.
            var uri = string.Format
            (
                "{0}hyperloc/{1}.xml?key={2}&type={3}&locale={4}",
                Configuration.DS2ServerAddress, // {0}
                key, // {1}
                Configuration.DS2ApiKey, // {2}
                (int)type, // {3}
                culture.TwoLetterISOLanguageName // {4}
            );

            try
            {
                var serviceResponse = await DownloadString(new Uri(uri)).ConfigureAwait(false);

                var doc = XDocument.Parse(serviceResponse);

                return BuildLocations(doc);  //Pipeline DS returns location list XML for loc
            }
            catch
            {
                CacheUtil.RemoveKey(uri);
                return new LocationCollection();
            }
        }

        public async Task<LocationCollection> TypeAhead(string searchValue, int maxResults, LocationTypeCollection locTypes)
        {
            string locType = null;
            // Builds a comma-separated list of the types' integer values, for example "1,4" for
            // types with values 1 and 4; an empty locTypes leaves locType null, which
            // string.Format writes as an empty value.
            foreach (var type in locTypes)
            {
                if (locType == null)
                {
                    locType = string.Format("{0}", (int)type);
                }
                else
                {
                    locType = string.Format("{0},{1}", locType, (int)type);
                }
            }

            // Escaping keeps spaces and similar characters valid in the path, so "New York"
            // becomes "New%20York".
            searchValue = Uri.EscapeUriString(searchValue);
            var uri = string.Format
            (
                "{0}ta/{1}.xml?key={2}&max={3}&locType={4}",
                Configuration.DS2ServerAddress, // {0}
                searchValue, // {1}
                Configuration.DS2ApiKey, // {2}
                maxResults, // {3}
                locType // {4}
            );

            try
            {
                var serviceResponse = await DownloadString(new Uri(uri)).ConfigureAwait(false);

                var doc = XDocument.Parse(serviceResponse);

                return BuildLocations(doc);  //Pipeline DS returns location list XML for loc
            }
            catch
            {
                CacheUtil.RemoveKey(uri);
                return new LocationCollection();
            }
        }

        public async Task<LocationCollection> TypeAhead(string searchValue, int maxResults, LocationTypeCollection locTypes, string countryCode, string stateCode)
        {
            // Same type list as the shorter overload, which this one extends with country and
            // state filters.
            string locType = null;
            foreach (var type in locTypes)
            {
                if (locType == null)
                {
                    locType = string.Format("{0}", (int)type);
                }
                else
                {
                    locType = string.Format("{0},{1}", locType, (int)type);
                }
            }

            searchValue = Uri.EscapeUriString(searchValue);
            // countryCode and stateCode are inserted as given, and a null one is written as an
            // empty value.
            var uri = string.Format
            (
                "{0}ta/{1}.xml?key={2}&max={3}&locType={4}&countryCode={5}&stateCode={6}",
                Configuration.DS2ServerAddress, // {0}
                searchValue, // {1}
                Configuration.DS2ApiKey, // {2}
                maxResults, // {3}
                locType, // {4}
                countryCode,
                stateCode
            );

            try
            {
                var serviceResponse = await DownloadString(new Uri(uri)).ConfigureAwait(false);

                var doc = XDocument.Parse(serviceResponse);

                return BuildLocations(doc);  //Pipeline DS returns location list XML for loc
            }
            catch
            {
                CacheUtil.RemoveKey(uri);
                return new LocationCollection();
            }
        }

        /// <summary>
        /// Builds one Location object from an XML document.
        /// </summary>
        /// <param name="doc">An XML document with location details.</param>
        private static Location BuildLocation(XDocument doc)
        {
            // Takes the first parsed location, or null when the document has no location element.
            Location theLocation = BuildLocations(doc).FirstOrDefault();
            if (theLocation != null)
            {
                // Name is overwritten with FormattedName, replacing the raw name element that
                // BuildLocations stored.
                theLocation.Name = theLocation.FormattedName;
            }
            return theLocation;
        }

        /// <summary>
        /// Builds a LocationCollection from an XML document.
        /// </summary>
        /// <param name="doc">An XML document with location collection details.</param>
        private static LocationCollection BuildLocations(XDocument doc)
        {
            // Each "location" element anywhere in the document becomes one Location, in document
            // order. A missing or unparsable "type" attribute gives Type 4, and a missing one gives
            // TypeDescription City.
            // Latitude, Longitude and TZ fall back to 0, so a location with no coordinates sits at
            // 0,0.
            var locs = from xml in doc.Descendants("location")
                       let location = new Location
                       {
                           Key = ParseString(xml.Attribute("key")),
                           CountryCode = ParseString(xml.Attribute("countryCode")) ??
                                         ParseString(xml.Attribute("country")),
                           WxClass = ParseEnum<WeatherClass>(xml.Element("class")),
                           City = ParseString(xml.Element("city")) ?? ParseString(xml.Element("name")),
                           Country = ParseString(xml.Element("countryName")) ?? ParseString(xml.Element("country")),
                           DmaID = ParseInt(xml.Element("dma")),
                           Latitude = ParseDouble(xml.Element("lat")) ?? 0,
                           Longitude = ParseDouble(xml.Element("lng")) ?? 0,
                           Name = ParseString(xml.Element("name")),
                           ObsID = ParseString(xml.Element("obsID")),
                           ParentLocation = ParseString(xml.Element("parentLoc")),
                           RGN4 = ParseString(xml.Element("rgn4")),
                           RGN9 = ParseString(xml.Element("rgn9")),
                           State = ParseString(xml.Element("state")),
                           Type = ParseInt(xml.Attribute("type")) ?? 4,
                           TypeDescription = ParseDs2LocType(ParseString(xml.Attribute("type"))),
                           TZ = ParseDouble(xml.Element("tz")) ?? 0,
                           ZipCode = ParseString(xml.Element("zip")),
                           ClaritasId = ParseString(xml.Element("cID"))
                       }
                       select location;

            // The deferred query runs here. In the mapping, CountryCode takes the countryCode
            // attribute before the country attribute, City the city element before name, and
            // Country countryName before country; Type and TypeDescription both come from the one
            // type attribute, the first as a number and the second through ParseDs2LocType.
            return new LocationCollection(locs);
        }

        private IEnumerable<BingLocation> BuildBingCoordinates(XDocument doc)
        {
            // Geocoder elements sit in the root's default namespace, so every name below is
            // qualified with it; a root with no xmlns attribute makes ns null, and the throw that
            // follows ends up in the caller's catch as an empty result.
            var ns = doc.Root.Attribute("xmlns");
            var pt = XName.Get("Point", ns.Value);
            var lat = XName.Get("Latitude", ns.Value);
            var lon = XName.Get("Longitude", ns.Value);
            var loc = XName.Get("Location", ns.Value);
            var nam = XName.Get("Name", ns.Value);
            var locality = XName.Get("Locality", ns.Value);
            var typ = XName.Get("EntityType", ns.Value);
            var adm = XName.Get("AdminDistrict", ns.Value);
            var zip = XName.Get("PostalCode", ns.Value);

            // For each Location element, Coord comes from the first Point found anywhere beneath
            // it, and Locality, AdminDistrict and PostalCode from the first matching descendant's
            // text, or null when none exists.
            var bingLocations = from xml in doc.Descendants(loc)
                       select new BingLocation
                       {
                           Name = ParseString(xml.Element(nam)),
                           Coord = xml.Descendants(pt).Select(crd => new Coordinate
                           {
                               Latitude = ParseDouble(crd.Element(lat)),
                               Longitude = ParseDouble(crd.Element(lon))
                           }).FirstOrDefault(),
                           Type = ParseString(xml.Element(typ)),
                           Locality = xml.Descendants(locality).Select(locs => locs.Value).FirstOrDefault(),
                           AdminDistrict = xml.Descendants(adm).Select(locs => locs.Value).FirstOrDefault(),
                           PostalCode = xml.Descendants(zip).Select(locs => locs.Value).FirstOrDefault()
                       };
            return new BingLocationCollection(bingLocations);
        }

        //Lookup for ds2 location types
        private static string ParseDs2LocType(string id)
        {
            try
            {
                // A missing or empty type maps to City, matching the numeric default chosen in
                // BuildLocations.
                if (string.IsNullOrEmpty(id))
                {
                    return LocationType.City.ToString();
                }

                int intId;
                var success = int.TryParse(id, out intId);
                if (success)
                {
                    // Any integer is cast, so one that matches no LocationType member comes back
                    // as its digits, since Enum.ToString does that for undefined values.
                    return ((LocationType)intId).ToString();
                }
                else
                {
                    // Text that is not an integer, such as "abc", also maps to City.
                    return LocationType.City.ToString();
                }
            }
            catch
            {
                return LocationType.City.ToString();
            }
        }

        /// <summary>
        /// Retrieves a saved from from isolated storage, or creates a new instance.
        /// </summary>
        public LocationCollection GetSavedLocations()
        {
            // Any exception while reading storage yields a new empty collection, so callers never
            // get an exception from this method.
            try
            {
                return IsolatedStorageHelper.GetFromStorage<LocationCollection>(SavedLocPath);
            }
            catch
            {
                return new LocationCollection();
            }
        }

        public Location GetViewingLocation()
        {
            try
            {
                // On failure a new Location is returned, not null, so callers always get an object
                // but must tell an empty one apart from a stored one.
                return IsolatedStorageHelper.GetFromStorage<Location>(ViewingLocPath);
            }
            catch
            {
                return new Location();
            }
        }

        /// <summary>
        /// Saves the specified collection to isolated storage.
        /// </summary>
        public void StoreSavedLocations(LocationCollection locs)
        {
            // No exception is caught here, so a failed save reaches the caller, unlike the read
            // methods.
            IsolatedStorageHelper.SaveToStorage(SavedLocPath, locs);
        }

        /// <summary>
        /// Saves the specified viewing location to isolated storage
        /// </summary>
        /// <param name="loc"></param>
        public void StoreViewingLocation(Location loc)
        {
            // Written under ViewingLocPath, which GetViewingLocation reads back; exceptions from
            // the save are not caught.
            IsolatedStorageHelper.SaveToStorage(ViewingLocPath, loc);
        }
    }
}
