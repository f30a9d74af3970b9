/*
 * Runs four long-running tasks that write to CacheUtil at once, each writing 20000 keys of its own
 * and removing every odd-numbered one right after writing it. Afterwards exactly the even-numbered
 * keys must read back as "x", and every key is then removed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELREFEN.Win7.Services;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class CacheTests
    {
        [Fact]
        public void TheCacheStaysWholeWhenProvidersWriteAndDropEntriesAtOnce()
        {
            // As providers on pool threads cache answers and drop failed ones.
            Func<int, int, string> key = (t, i) => "http://cache.test/" + t + "/" + i;
            // The barrier releases all four tasks together so their writes and removals overlap.
            var start = new Barrier(4);
            var writers = Enumerable.Range(0, 4).Select(t => Task.Factory.StartNew(() =>
            {
                start.SignalAndWait();
                for (var i = 0; i < 20000; i++)
                {
                    CacheUtil.WriteCache(key(t, i), "x", TimeSpan.FromMinutes(1));
                    if (i % 2 == 1)
                        CacheUtil.RemoveKey(key(t, i));
                }
            }, TaskCreationOptions.LongRunning)).ToArray();

            Assert.True(Task.WaitAll(writers, TimeSpan.FromSeconds(20)));
            // Four tasks times 10000 even indexes gives 40000; a write that is lost or a removal
            // that takes another key changes this count.
            var kept = Enumerable.Range(0, 4).SelectMany(t => Enumerable.Range(0, 20000).Select(i => key(t, i))).Count(k => CacheUtil.ReadCache(k).Result == "x");
            Assert.Equal(40000, kept);
            // Clears every key so later tests start without these entries.
            Enumerable.Range(0, 4).SelectMany(t => Enumerable.Range(0, 20000).Select(i => key(t, i))).ToList().ForEach(CacheUtil.RemoveKey);
        }
    }
}
