/*
 * Serves as a base for data providers: it fetches text over HTTP through a cache keyed by the
 * absolute URI, posts XML, downloads files and turns XML values into typed values. DownloadString
 * reads the cache first and otherwise calls MakeHttpRequest. MakeHttpRequest caches a non-empty
 * response for Expiration, which is 15 minutes by default, and on any failure removes the key and
 * returns null. Every XML parse helper reads its text through GetValue, which gives null for a
 * missing node, an unsupported node kind or empty text. Each helper then picks its own fallback.
 */
using System;
using System.Text;
using System.Xml.Linq;
using System.Net;
using SELREFEN.Win7.Models.Settings;
using System.Net.Http;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;

namespace SELREFEN.Win7.Services {
    public abstract class AbstractDataProvider {

        #region Properties

        protected ServerSettings Configuration { get; set; }
        /// <summary>
        /// This is the cache lifetime that MakeHttpRequest passes to WriteCache, and a subclass may
        /// change it after construction.
        /// </summary>
        protected TimeSpan Expiration { get; set; }

        #endregion Properties

        #region Constructors

        protected AbstractDataProvider() {
            this.Expiration = TimeSpan.FromMinutes(15);
            this.Configuration = AppServices.Settings.ServerSettings;
        }
        #endregion Constructors

        #region Methods

        #region HTTP Methods

        protected async Task<string> DownloadString(Uri dsUri) {
            // A cached value that is empty counts as a miss, so the request goes out again.
            var data = CacheUtil.ReadCache(dsUri.AbsoluteUri);
            if (data.Result != null && !string.IsNullOrEmpty(data.Result)) {
                return data.Result;
            }
            return await MakeHttpRequest(dsUri).ConfigureAwait(false);
        }

        private async Task<string> MakeHttpRequest(Uri dsUri) {
            try {
                string response;
                // The handler follows redirects and decompresses GZip responses.
                var handler = new HttpClientHandler() {
                                        AllowAutoRedirect = true,
                                        AutomaticDecompression = DecompressionMethods.GZip,
                                        MaxRequestContentBufferSize = 1048576
                                    };
                using ( var client = new HttpClient(handler)) {
                    // A server slower than 3 seconds makes GetStringAsync throw, and the catch
                    // below then returns null.
                    client.Timeout = TimeSpan.FromSeconds(3);
                    response = await client.GetStringAsync(dsUri).ConfigureAwait(false);
                    // An empty response is not cached, so the next call for the same URI goes to
                    // the network again.
                    if (!string.IsNullOrEmpty(response)) {
                        //WRITE CACHE DATA
                        CacheUtil.WriteCache(dsUri.AbsoluteUri, response, Expiration);
                    }
                    return response;
                }
            }
            catch (Exception) {
                // Removes by AbsoluteUri, the key the cache is written and read by.
                CacheUtil.RemoveKey(dsUri.AbsoluteUri);
                // Errors of any kind, including non-success statuses raised by GetStringAsync,
                // become a null result, so callers must handle null rather than exceptions.
                return null;
            }
        }

        /// <summary>
        /// The response body is discarded. Removing the cache entry afterwards means the next
        /// beacon to the same URL is requested again instead of being answered from the cache.
        /// </summary>
        public async Task SendBeacon(string url) {
            await DownloadString(new Uri(url)).ConfigureAwait(false);
            // Removes by the Uri's AbsoluteUri, the key DownloadString cached the response under.
            CacheUtil.RemoveKey(new Uri(url).AbsoluteUri);
        }

        /// <summary>
        /// This returns true only for a 2xx status; unlike DownloadString, exceptions from
        /// PostAsync reach the caller.
        /// </summary>
        protected async Task<bool> UploadXml(Uri httpRequest, XDocument xml) {
            using (var client = new HttpClient())
            using (var response = await client.PostAsync(httpRequest, new StringContent(xml.ToString(), Encoding.UTF8, "text/xml")).ConfigureAwait(false)) {
                if (response.IsSuccessStatusCode) {
                    return true;
                }
                else {
                    return false;
                }
            }
        }

        #endregion

        #region XML Parse Helper Methods

        /// <summary>
        /// Holds the en-US number format, which the static constructor sets once for all
        /// subclasses.
        /// </summary>
        protected static NumberFormatInfo NFI { get; set; }

        static AbstractDataProvider() {
            NFI = new CultureInfo("en-US").NumberFormat;
        }

        /// <summary>
        /// Parses with the current culture, so "42" gives 42, while "4.2" or a missing node gives
        /// null.
        /// </summary>
        protected static int? ParseInt(XObject e) {
            int intValue;
            if (int.TryParse(GetValue(e), out intValue)) {
                return intValue;
            }
            else {
                return null;
            }
        }

        protected static long? ParseLong(XObject e) {
            long theValue;
            if (long.TryParse(GetValue(e), out theValue)) {
                return theValue;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Parses with the current culture, so the same text can give different dates on machines
        /// with different regional settings.
        /// </summary>
        protected static DateTime? ParseDateTime(XObject e) {
            DateTime intValue;
            if (DateTime.TryParse(GetValue(e), out intValue)) {
                return intValue;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Parses with en-US and NumberStyles.Any, so "1,234.5" gives 1234.5; missing or
        /// unparseable text gives 0.0, not null.
        /// </summary>
        protected static double? ParseDouble(XObject e) {
            double doubleValue;
            var culture = new CultureInfo("en-US");
            if (double.TryParse(GetValue(e), NumberStyles.Any, culture, out doubleValue)) {
                return doubleValue;
            }
            else {
                return 0.0;
            }
        }

        /// <summary>
        /// Accepts only "true" or "false", in any letter case; "1", "yes" or a missing node give
        /// false.
        /// </summary>
        protected static bool ParseBool(XObject e) {
            bool boolValue;
            if (bool.TryParse(GetValue(e), out boolValue)) {
                return boolValue;
            }
            else {
                return false;
            }
        }

        protected static String ParseString(XObject e) {
            var theValue = GetValue(e);
            if (!string.IsNullOrEmpty(theValue)) {
                return theValue;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Missing text gives the TimeSpan.MinValue sentinel, while malformed text makes
        /// TimeSpan.Parse throw. For example, "01:30:00" gives 1 hour 30 minutes.
        /// </summary>
        protected static TimeSpan ParseTimeSpan(XObject e) {
            var timeSpan = GetValue(e);
            if (!string.IsNullOrEmpty(timeSpan)) {
                return TimeSpan.Parse(timeSpan);
            }
            else {
                return TimeSpan.MinValue;
            }
        }

        /// <summary>
        /// The value is whole seconds since 1970-01-01; text outside the int range fails TryParse
        /// and gives null. The built DateTime has Unspecified kind, which ToLocalTime treats as
        /// UTC, so 86400 becomes 1970-01-02 00:00 UTC shown in device time.
        /// </summary>
        protected static DateTime? ParseEpochDateGMTToDeviceTime(XObject e) {
            var epoch = GetValue(e);
            if (string.IsNullOrEmpty(epoch)) {
                return null;
            }
            int sec;
            if (int.TryParse(epoch, out sec)) {
                var gmt = new DateTime(1970, 1, 1).AddSeconds(sec);
                return gmt.ToLocalTime();
            }
            return null;
        }

        /// <summary>
        /// Same epoch parsing, but the result stays in GMT with Unspecified kind.
        /// </summary>
        protected static DateTime? ParseEpochToGMT(XObject e) {
            var epoch = GetValue(e);
            if (string.IsNullOrEmpty(epoch)) {
                return null;
            }
            int sec;
            if (int.TryParse(epoch, out sec)) {
                return new DateTime(1970, 1, 1).AddSeconds(sec);
            }
            return null;
        }

        //3rd party API return offsetGmt as hours ( not seconds ), making the parse of the offset UGLY
        protected static DateTime? ParseEpochDateGMTToLocalOffset(XObject e, double? timeZoneOffsetHours) {
            // A null offset leaves the GMT time. For example, epoch 3600 with offset -5.0 is 01:00
            // minus 5 hours, giving 1969-12-31 20:00.
            var epoch = GetValue(e);
            if (string.IsNullOrEmpty(epoch)) {
                return null;
            }
            int sec;
            if (int.TryParse(epoch, out sec)) {
                var gmt = new DateTime(1970, 1, 1).AddSeconds(sec);
                return gmt.AddHours(timeZoneOffsetHours ?? 0.0);
            }
            return null;
        }

        /// <summary>
        /// Names match without regard to case. A missing value makes Enum.Parse throw, and the
        /// catch then returns default(T), the enum's zero value.
        /// </summary>
        protected static T ParseEnum<T>(XObject e) {
            try {
                var enumString = GetValue(e);
                return (T)Enum.Parse(typeof(T), enumString, true);
            }
            catch {
                return default(T);
            }
        }

        /// <summary>
        /// Only elements and attributes are read; an element's Value joins the text of all its
        /// descendants.
        /// </summary>
        protected static string GetValue(XObject e) {
            if (e == null) {
                return null;
            }

            string value = null;
            if (e is XElement) {
                value = ((XElement)e).Value;

            }
            else if (e is XAttribute) {
                value = ((XAttribute)e).Value;
            }
            else {
                return null;
            }

            return (!string.IsNullOrEmpty(value)) ? value : null;
        }

        #endregion

        #region File/DataFile Specific Methods

        /// <summary>
        /// This will download a hosted file to the file system. If there is pre-existing files they will be over-written
        /// Currently in use with the Data File Manager.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        static public async Task<bool> DownloadFile(Uri url , string localPath )
        {
            // Only 200 OK counts as success, so other 2xx statuses return false. The whole body is
            // buffered and then overwrites localPath. Network and file-write exceptions alike
            // return false.
            using (var httpClient = new HttpClient()) {
                try {
                    using (var response = await httpClient.GetAsync(url).ConfigureAwait(false)) {
                        if (response.StatusCode != HttpStatusCode.OK) {
                            // the service is not available
                            return false;
                        }
                        var result = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        File.WriteAllBytes(localPath, result);
                        return true;
                    }
                }
                catch {
                    // the service is not available
                    return false;
                }
            }
        }

        #endregion

        #region C#5.0 API UPDATE HELP

        /// <summary>
        /// For example, "es-US" becomes "es_US".
        /// </summary>
        protected string GetNarrativeCultureName(CultureInfo c) {
            //Culture Names format returned -->   es-US
            //Culture Name format required for Narrative -->   es_US
            return c.Name.Replace("-", "_");
        }

        #endregion

        /// <summary>
        /// The text is encoded as UTF-8 for the serializer. Malformed JSON or a null string throws
        /// to the caller.
        /// </summary>
        protected T ParseJson<T>(string json) {
            byte[] byteArray = Encoding.UTF8.GetBytes(json);
            using (var stream = new MemoryStream(byteArray)) {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }

        #endregion Methods
    }
}
