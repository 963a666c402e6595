/*
 * Base for WCF clients that run each call through a lazily created channel and retry failures on a
 * fresh one. A failed attempt is logged, the channel is closed or aborted and dropped, and the
 * loop sleeps longer after each failure until tryCount is reached. Close tears down both channel
 * and factory, after which every call fails.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Serilog;

namespace ZenveVia.Common.Tools.WCF
{
    public abstract class ReliableService<T> : IDisposable where T : class
    {
        private const int defaultTryCount = 3;
        private const int defaultTimeoutMilliseconds = 100;
        private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(5);
        private ChannelFactory<T> factory;
        private T channel;

        protected ReliableService(ChannelFactory<T> factory)
        {
            this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        protected void TryCall(Action<T> lambda, int tryCount = defaultTryCount, int timeoutMilliseconds = defaultTimeoutMilliseconds)
        {
            // The returned 0 only lets the void form reuse the generic retry loop.
            TryCall(channelArg =>
            {
                lambda(channelArg);
                return 0;
            }, tryCount, timeoutMilliseconds);
        }

        protected TResult TryCall<TResult>(Func<T, TResult> lambda, int tryCount = defaultTryCount, int timeoutMilliseconds = defaultTimeoutMilliseconds)
        {
            int attempt = 1;
            
            while (true)
            {
                try
                {
                    if (channel == null)
                    {
                        // Once Close has nulled factory, this throw is caught and retried like any
                        // other failure before it reaches the caller.
                        channel = factory?.CreateChannel()
                                  ?? throw new Exception($"ReliableService of {typeof(T)} is disposed.");
                    }

                    return lambda(channel);
                }
                catch (Exception ex)
                {
                    Log.Warning($"WCF call is failed by {attempt} attempt.\n{ex.ToStringWithoutStack()}");

                    // With tryCount 3, attempts 1 and 2 are retried and the third failure
                    // rethrows; a tryCount of 1 or less never retries.
                    if (attempt >= tryCount)
                    {
                        throw;
                    }
                    
                    try
                    {
                        (channel as ICommunicationObject)?.Close(CloseTimeout);
                    }
                    catch
                    {
                        // a faulted channel can't close gracefully, so it is aborted
                        (channel as ICommunicationObject)?.Abort();
                    }

                    // Dropping the channel makes the next attempt create a new one instead of
                    // reusing a faulted one.
                    channel = default;
                }
                
                // The delay grows linearly: with the default 100 ms, 100 ms after the first
                // failure and 200 ms after the second.
                Thread.Sleep(/* milliseconds */ attempt * timeoutMilliseconds);
                attempt++;
            }
        }

        public void Close()
        {
            if (channel != null)
            {
                try
                {
                    (channel as ICommunicationObject)?.Close();
                }
                catch
                {
                    // a faulted channel can't close gracefully, so it is aborted
                    (channel as ICommunicationObject)?.Abort();
                }
                (channel as IDisposable)?.Dispose();

                // Nulling channel and factory makes a second Close do nothing.
                channel = null;
            }

            if (factory != null)
            {
                factory?.Close();
                ((IDisposable)factory)?.Dispose();

                factory = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
