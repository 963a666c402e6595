using System;
using System.Threading.Tasks;
using ZenveVia.Common.Tools.Threading;

namespace Jalmetec.Tools.Storage;

public interface IFileStorageService<TStorage, TState>
    where TStorage : IFileStorage<TState>
    where TState : StateBase, new()
{
    Task<TStorage> OpenAsync();

    public delegate IFileStorageService<TStorage, TState> Factory(Func<IDisposable, TStorage> storageFactory);
}

public class FileStorageService<TStorage, TState> : IFileStorageService<TStorage, TState>
    where TStorage : IFileStorage<TState>
    where TState : StateBase, new()
{
    private readonly IAsyncLock _asyncLock;
    private readonly Func<IDisposable, TStorage> _storageFactory;

    public FileStorageService(IAsyncLock asyncLock, Func<IDisposable, TStorage> storageFactory)
    {
        _asyncLock = asyncLock;
        _storageFactory = storageFactory;
    }

    public async Task<TStorage> OpenAsync()
    {
        var @lock = await _asyncLock.LockAsync();
        return _storageFactory(@lock);
    }
}
