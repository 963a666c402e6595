/*
 * Contracts for opening a file-backed store of a StateBase-derived state and for reading or
 * writing that state. Each interface nests a Factory delegate that builds it with a logger.
 */
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Serilog;

namespace Jalmetec.Tools.Storage
{
    public interface IFileStorageService<TState> where TState : StateBase, new()
    {
        Task<IFileStorage<TState>> OpenAsync();

        public delegate IFileStorageService<TState> Factory(ILogger logger);
    }

    public interface IFileStorage<T> : System.IDisposable where T : StateBase, new()
    {
        Task<T> ReadAsync();

        Task<Result> WriteAsync(T state);

        /// <summary>
        /// The storage's factory also takes an IDisposable lock object alongside the logger.
        /// </summary>
        public delegate IFileStorage<T> Factory(System.IDisposable @lock, ILogger logger);
    }
}
