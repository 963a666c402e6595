using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmetec.Tools
{
    public sealed class AsyncLock : IAsyncLock, IDisposable
    {
        /// <summary>
        /// Count 1, max 1: one holder at a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly CancellationTokenSource _disposal = new CancellationTokenSource();

        public async Task<IDisposable> LockAsync(CancellationToken cancellationToken = default)
        {
            var needsLinkedToken = cancellationToken.CanBeCanceled;
            // A token that can never cancel would add nothing, so the disposal source is used
            // directly and no linked source is created or later disposed.
            var linkedTokenSource = needsLinkedToken ? CancellationTokenSource.CreateLinkedTokenSource(_disposal.Token, cancellationToken) : _disposal;
            try
            {
                await _semaphore.WaitAsync(linkedTokenSource.Token).ConfigureAwait(false);
            }
            catch when (needsLinkedToken)
            {
                // A wait that ends in an exception hands back no releaser, so the linked source is
                // disposed here.
                linkedTokenSource.Dispose();
                throw;
            }

            // The linked source is handed to the releaser so it is disposed with the lock; the
            // shared disposal source is passed as null so it is never disposed here.
            return new Unlock(this, needsLinkedToken ? linkedTokenSource : null);
        }

        public void Dispose()
        {
            try
            {
                // Cancelling first makes every pending WaitAsync throw before the semaphore is
                // disposed.
                _disposal.Cancel();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "AsyncLock was disposed while having some threads awaiting on the lock");
            }

            _semaphore.Dispose();
        }

        private void Release()
        {
            try
            {
                _semaphore.Release();
            }
            catch (ObjectDisposedException)
            {
                //ok to ignore as the behaviour is the same: all waiters are canceled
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
                // Exchange makes a second Dispose a no-op, so the semaphore is released at most
                // once per acquisition.
                Interlocked.Exchange(ref _owner, null)?.Release();
                Interlocked.Exchange(ref _extra, null)?.Dispose();
            }
        }
    }
}
