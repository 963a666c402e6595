using System;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmetec.Tools
{
    public interface IAsyncLock
    {
        /// <summary>
        /// Dispose the result to release; cancellation throws without acquiring.
        /// </summary>
        Task<IDisposable> LockAsync(CancellationToken cancellationToken = default);
    }
}
