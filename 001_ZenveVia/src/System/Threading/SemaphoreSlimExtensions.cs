/*
 * Waits asynchronously on a SemaphoreSlim and returns a DisposableAction built around Release, so
 * a caller can tie the release to a using scope.
 */
using System;
using System.Threading.Tasks;
using ZenveVia.Common.Tools;

namespace System.Threading;

public static class SemaphoreSlimExtensions
{
    public static async Task<IDisposable> Scope(this SemaphoreSlim semaphore)
    {
        await semaphore.WaitAsync();
        return new DisposableAction(() => semaphore.Release());
    }
}
