using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenveVia.Common.Tools.Threading
{
    /// <summary>
    /// Lock based on <see cref="SemaphoreSlim"/> which is suitable for 
    /// async locks.
    /// </summary>
    public sealed class AsyncLock : IAsyncLock
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cancelled on Dispose so that every waiter, including those passing no token, stops
        /// waiting.
        /// </summary>
        private readonly CancellationTokenSource _disposal = new CancellationTokenSource();

        public async Task<IDisposable> LockAsync(CancellationToken cancellationToken = default)
        {
            // link with dispose token, otherwise semaphore will
            // not be signal when we need get exit
            var (linkedToken, extraDisposable) = MakeLinkedCancellationToken(cancellationToken);

            // async waiting on semaphore
            // this make lock thread/task-safe
            try
            {
                await _semaphore
                        .WaitAsync(linkedToken)
                        .ConfigureAwait(false); // prevent using target thread to wait
            }
            catch
            {
                // no Unlock is handed out, so the linked source is released here
                extraDisposable?.Dispose();
                throw;
            }

            // The returned object releases the semaphore once, however many times it is disposed.
            return new Unlock(this, extraDisposable);
        }

        public IDisposable Lock(CancellationToken cancellationToken = default)
        {
            // link with dispose token, otherwise semaphore will
            // not be signal when we need get exit
            var (linkedToken, extraDisposable) = MakeLinkedCancellationToken(cancellationToken);

            // waiting on semaphore
            // this make lock thread/task-safe
            try
            {
                _semaphore
                    .Wait(linkedToken);
            }
            catch
            {
                // no Unlock is handed out, so the linked source is released here
                extraDisposable?.Dispose();
                throw;
            }

            return new Unlock(this, extraDisposable);
        }

        /// <summary>
        /// Without a cancellable caller token the disposal token is used directly and nothing extra
        /// needs disposing; otherwise the linked source is returned so the Unlock can dispose it.
        /// </summary>
        private (CancellationToken, IDisposable) MakeLinkedCancellationToken(CancellationToken cancellationToken)
        {
            var linked = cancellationToken.CanBeCanceled;

            CancellationTokenSource tokenSource = linked
                ? CancellationTokenSource.CreateLinkedTokenSource(_disposal.Token, cancellationToken)
                : _disposal;

            return (tokenSource.Token, linked ? tokenSource : null);
        }

        public void Dispose()
        {
            try
            {
                // Cancel can throw if a waiter's cancellation callback throws; the semaphore is
                // still disposed afterwards.
                _disposal.Cancel();
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, nameof(AsyncLock) + " was disposed while having some threads awaiting on the lock");
            }

            _semaphore.Dispose();
        }

        /// <summary>
        /// Release can run after Dispose, when the semaphore throws ObjectDisposedException.
        /// </summary>
        private void Release()
        {
            try
            {
                _semaphore.Release();
            }
            catch (ObjectDisposedException)
            {
                // ignore - it's impossible to catch before calling
            }
        }

        private sealed class Unlock : IDisposable
        {
            private AsyncLock _owner;
            private IDisposable _extra;

            public Unlock(AsyncLock owner, IDisposable extra)
            {
                _owner = owner;
                _extra = extra;
            }

            public void Dispose()
            {
                // Exchange makes a second Dispose, even from another thread, a no-op, so the
                // semaphore count never goes above one.
                Interlocked.Exchange(ref _owner, null)?.Release();
                Interlocked.Exchange(ref _extra, null)?.Dispose();
            }
        }
    }
}
