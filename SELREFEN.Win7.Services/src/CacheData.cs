namespace SELREFEN.Win7.Services
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;

    /// <summary>
    /// One cached value with its key and the time after which it is stale.
    /// </summary>
    public class CacheData
    {
        /// <summary>
        /// Gets or sets Key.
        /// Cache key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets Result.
        /// Cache value
        /// </summary>
        public string Result { get; set; }

        public DateTime ExpirationTime { get; set; }
    }

    /// <summary>
    /// Observable list of cache entries, so bound views see additions.
    /// </summary>
    public class CacheDataCollection : ObservableCollection<CacheData>
    {
        public CacheDataCollection()
        {
        }

        /// <summary>
        /// Copies the entries in order; each Add raises a change notification.
        /// </summary>
        public CacheDataCollection(IEnumerable<CacheData> cachedatas)
        {
            foreach (CacheData data in cachedatas)
            {
                this.Add(data);
            }
        }
    }
}
