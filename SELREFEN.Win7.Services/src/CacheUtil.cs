/*
 * Keeps string results in a process-wide dictionary, each with an absolute expiry time, and every
 * shown access except GetCacheData locks the dictionary itself. Reads hand back the stored entry
 * with Result cleared once it has expired, and an hourly timer clears Result on every expired
 * entry while leaving the entry in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace SELREFEN.Win7.Services
{
    public static class CacheUtil
    {
        private static readonly DispatcherTimer Timer;
        private static readonly Dictionary<string, CacheData> State;

        /// <summary>
        /// The DispatcherTimer binds to the dispatcher of whichever thread first touches the class,
        /// because that thread runs this constructor.
        /// </summary>
        static CacheUtil()
        {
            State = new Dictionary<string, CacheData>();
            Timer = new DispatcherTimer {Interval = TimeSpan.FromMinutes(60.0)};
            Timer.Tick += PurgeCache;
            Timer.Start();
        }

        private static void PurgeCache(object sender, EventArgs e)
        {
            // Providers read and write the cache from pool threads, so every access takes the lock.
            lock (State)
            {
                foreach (var pair in State)
                {
                    if (pair.Value.ExpirationTime < DateTime.Now)
                    {
                        pair.Value.Result = null;
                    }
                }
            }
        }

        public static void WriteCache(string key, string data, TimeSpan expiration)
        {
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(data))
            {
                // Expiry is absolute: a 10-minute expiration written at time T expires at T plus
                // 10 minutes, and writing an existing key replaces its entry.
                var cacheData = new CacheData {Key = key, Result = data, ExpirationTime = DateTime.Now + expiration};
                lock (State)
                {
                    State[key] = cacheData;
                }
            }
        }

        public static CacheData ReadCache(string key)
        {
            // An empty key or a miss returns a fresh CacheData instead of null, so callers always
            // get an object and test Result.
            var cacheData = new CacheData();
            if (string.IsNullOrEmpty(key)) 
                return cacheData;

            lock (State)
            {
                if (!State.Keys.Contains(key)) 
                    return cacheData;

                // A hit is the stored instance itself, so clearing Result below also clears it in
                // the dictionary.
                cacheData = State[key];

                if (cacheData.ExpirationTime < DateTime.Now)
                {
                    cacheData.Result = null;
                }
            }

            return cacheData;
        }

        public static void RemoveKey(string key)
        {
            lock (State)
            {
                // A null key, as from a provider whose address is not set, names no entry.
                if (key != null && State.Keys.Contains(key))
                    State.Remove(key);
            }
        }

        public static Dictionary<string,CacheData> GetCacheData()
        {
            // Returns the live dictionary, not a copy.
            return State;
        }
    }
}
