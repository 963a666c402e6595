/*
 * Throttles repeated log messages by counting calls that share an entry key in a process-wide
 * MemoryCache. The first occurrence is written at once, and later ones are folded into one summary
 * line. A summary is written when the count reaches maxLogCount or when the entry's time window
 * expires, and the next call then starts a fresh cycle. One semaphore serialises all callers. The
 * expiry summary is written later from the cache's removal callback, outside that lock.
 */
using System;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Serilog.Events;
using Jalmetec.Tools.Models;

namespace Jalmetec.Tools.ExtensionMethods
{
    public static class ILoggerExtensions
    {
        private static readonly SemaphoreSlim _cacheLock = new SemaphoreSlim(1);
        private static readonly MemoryCache _logCache = new MemoryCache("LogCache");
        public static async Task<LogEntry> QueueLogEntry(this ILogger self, LogEventLevel logLevel, Exception ex, string message, int maxLogCount, TimeSpan absoluteExpiration, string entryKey, params Object[] args)
        {
            // Every key shares this lock. If it is not acquired within 30 seconds, nothing is
            // logged and the method returns null.
            if (await _cacheLock.WaitAsync(TimeSpan.FromSeconds(30)))
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(entryKey))
                    {
                        throw new ArgumentNullException($"{nameof(entryKey)}");
                    }

                    // Only expiry writes a summary. The explicit Remove at the count limit and
                    // replacement by Set have other removal reasons, so each cycle yields at most
                    // one summary.
                    var cachePolicy = new CacheItemPolicy
                    {
                        AbsoluteExpiration = DateTimeOffset.Now + absoluteExpiration,
                        RemovedCallback = (removedArgs) =>
                        {
                            if (removedArgs.RemovedReason == CacheEntryRemovedReason.Expired)
                            {
                                var cachedItem = removedArgs.CacheItem.Value as LogEntry;
                                self.Write(cachedItem.Level, cachedItem.Exception, String.Format("{0} ({1} times since {2})",
                                                                                                cachedItem.Message,
                                                                                                cachedItem.LogCount,
                                                                                                cachedItem.StartCount), cachedItem.Args);

                            }
                        }
                    };

                    var log = new LogEntry
                    {
                        Level = logLevel,
                        Message = message,
                        Exception = ex,
                        Args = args,
                        StartCount = DateTimeOffset.Now
                    };

                    // AddOrGetExisting returns null when this call inserted the entry, so Get
                    // fetches it. Otherwise the first call's cached entry is reused, and this
                    // call's level, message, exception and args are ignored.
                    var mostRecentLogEntry = (LogEntry)_logCache.AddOrGetExisting(entryKey, log, cachePolicy);
                    if (mostRecentLogEntry == null)
                    {
                        mostRecentLogEntry = (LogEntry)_logCache.Get(entryKey);
                    }

                    // The count is zero only on the call that created the entry.
                    if (mostRecentLogEntry.LogCount == 0)
                    {
                        self.Write(mostRecentLogEntry.Level, mostRecentLogEntry.Exception,
                                mostRecentLogEntry.Message + " (first entry)",
                                mostRecentLogEntry.Args);
                    }

                    mostRecentLogEntry.LogCount++;

                    // Example with maxLogCount 3: call one writes "(first entry)" and the count
                    // becomes 1. Call two writes nothing. Call three writes "msg (3 times since
                    // start)" and removes the key, so call four begins a new cycle. With
                    // maxLogCount below 1 the count never matches, and only expiry ends the cycle.
                    if (mostRecentLogEntry.LogCount == maxLogCount)
                    {
                        self.Write(mostRecentLogEntry.Level, mostRecentLogEntry.Exception, String.Format("{0} ({1} times since {2})",
                                                                                                    mostRecentLogEntry.Message,
                                                                                                    mostRecentLogEntry.LogCount,
                                                                                                    mostRecentLogEntry.StartCount),
                                                                                                    mostRecentLogEntry.Args);

                        _logCache.Remove(entryKey);
                    }
                    else
                    {
                        // The deadline is recomputed from StartCount, so repeated calls don't
                        // extend the window. Set also installs this call's policy, so this call's
                        // logger writes the expiry summary.
                        cachePolicy.AbsoluteExpiration = mostRecentLogEntry.StartCount + absoluteExpiration;
                        _logCache.Set(entryKey, mostRecentLogEntry, cachePolicy);
                    }

                    // This is the cached instance itself, so its LogCount can still change after
                    // it is returned.
                    return mostRecentLogEntry;
                }
                catch (Exception ex2)
                {
                    // On any failure, including a blank entryKey, the message is written
                    // unthrottled and the method returns null after the lock is released.
                    self.Error(ex2, "Error caching log entry.");
                    self.Write(logLevel, ex, message, args);
                }
                finally
                {
                    _cacheLock.Release();
                }
            }


            return default;
        }
    }
}
