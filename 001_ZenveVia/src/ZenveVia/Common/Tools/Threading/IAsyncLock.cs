using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenveVia.Common.Tools.Threading
{
    /// <summary>
    /// Dispose the lock's result to release it; disposing the lock itself ends every wait.
    /// </summary>
    public interface IAsyncLock : IDisposable
    {
        Task<IDisposable> LockAsync(CancellationToken cancellationToken = default);
        IDisposable Lock(CancellationToken cancellationToken = default);
    }
}
