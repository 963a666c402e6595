/*
 * Persists one state record per type as indented JSON in the data folder. FileStorageService takes
 * an async lock and hands it to a storage instance from the factory, which holds it until
 * disposed. The intended order is therefore open, then read or write, then dispose. Reads fall
 * back to an empty record on any failure, and writes go through a temporary file next to the
 * target.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Threading;
using Serilog;
using Serilog.Events;

namespace Jalmetec.Tools.Storage
{


    /// <summary>
    /// Purpose of this class is to centralize and declare all settings for JSON serialization
    /// used anywhere within our project
    /// </summary>
    public class FileStorage
    {
        /// <summary>
        /// Null properties are left out of the JSON, so on reading they keep the record's
        /// constructed defaults.
        /// </summary>
        internal static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
                                                                                 {
                                                                                         Formatting = Formatting.Indented,
                                                                                         NullValueHandling = NullValueHandling.Ignore,
                                                                                 };

    }


    public sealed class FileStorage<T> : FileStorage, IFileStorage<T>
            where T : StateBase, new()
    {
        private readonly string        _filePath;
        private readonly string        _fileNewPath;
        private readonly ILogger       _logger;
        private readonly ITime         _time;
        private readonly IDisposable   _lock;
        /// <summary>
        /// Built once and returned for every failed or invalid read, so those reads all hand back
        /// the same instance.
        /// </summary>
        private readonly T             _emptyValue;
        private readonly IFilesService _filesService;
        private readonly string        _typeName = typeof(T).Name;

        public FileStorage(ITime time, IPathUtils pathUtils, IFilesService filesService, IDisposable @lock, ILogger logger)
        {
            _lock = @lock;

            _emptyValue = new T();
            _logger     = logger;
            _time        = time;

            _filesService = filesService;

            // Example: a type named AgentState is stored in AgentState.json, and writes go first
            // to AgentState.json~.
            _filePath    = System.IO.Path.Combine(pathUtils.GetDataFolderPath(), _typeName + ".json");
            _fileNewPath = _filePath + "~";
        }

        public async Task<T> ReadAsync()
        {
            // Without the state file, the temporary one is read: a write that failed after deleting
            // the old file left the new state only there.
            var filePath = _filesService.FileExists(_filePath) is { IsSuccess: true, Value: false } ? _fileNewPath : _filePath;
            var fileExistsResult = _filesService.FileExists(filePath)
                                                .MapError($"{_typeName} storage check failed")
                                                .OnFailureLog(_logger, LogEventLevel.Error);

            if (fileExistsResult.IsFailure)
            {
                return _emptyValue;
            }

            if (fileExistsResult.Value == false)
            {
                _logger.Information("{typeName} storage is missing, initialized a new one", _typeName);

                var creationTime = _time.UtcNow;
                // A missing file gives a copy of the empty record stamped with the current time;
                // the shared empty value stays untouched and nothing is written.
                var returnNewEmpty = _emptyValue with
                                     {
                                             LastChangeDateTime = creationTime
                                     };

                return returnNewEmpty;
            }

            var readResult = (await _filesService.ReadAllTextAsync(filePath))
                             .MapError($"Failed to read {_typeName} storage")
                             .OnFailureLog(_logger, LogEventLevel.Error);

            if (readResult.IsFailure)
            {
                return _emptyValue;
            }

            // Deserialization errors become failures through MapTry. A null result, as from
            // a file holding only null, is replaced with the empty value, and so is a record whose
            // IsValid returns false.
            var deserializedResult = readResult.MapTry(p => JsonConvert.DeserializeObject<T>(p, JsonSerializerSettings))
                                               .Map(p =>
                                                          {
                                                              if (p == null)
                                                              {
                                                                  return _emptyValue;
                                                              }

                                                              if (p.IsValid() == false)
                                                              {
                                                                  _logger.Error("{typeName} storage contains invalid value", _typeName);
                                                                  return _emptyValue;
                                                              }

                                                              return p;
                                                          })
                                               .MapError($"Failed to deserialize {_typeName} storage")
                                               .OnFailureLog(_logger, LogEventLevel.Error);


            // Every failure path ends with the empty value, so errors are only logged and never
            // reach the caller.
            return deserializedResult.IsSuccess
                       ? deserializedResult.Value
                       : _emptyValue;

        }


        public Task<Result> WriteAsync(T state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            var stateContent = JsonConvert.SerializeObject(state, JsonSerializerSettings);

            // Clears a temporary file left by an earlier interrupted write.
            var tempFileCleanupResult = _filesService.DeleteFile(_fileNewPath);

            // Each step runs only if the previous one succeeded, so the new content is fully
            // written before the old file is deleted and the temporary one moved into place. A
            // failure stops the chain and logs a warning. A failure after the delete leaves the
            // new state only in the temporary file.
            return tempFileCleanupResult.Bind(() => _filesService.WriteAllTextAsync(_fileNewPath, stateContent, Encoding.UTF8))
                                        .Bind(() => _filesService.DeleteFile(_filePath))
                                        .Bind(() => _filesService.MoveFile(_fileNewPath, _filePath))
                                        .Tap(() => _logger.Debug("{typeName} storage updated", _typeName))
                                        .TapError(er => _logger.Warning("{typeName} storage failed to updated: {error}", _typeName, er));
        }

        public void Dispose()
        {
            // Releases the lock taken in OpenAsync, which stays held until this call.
            _lock.Dispose();
        }
    }

    public class FileStorageService<TState> : IFileStorageService<TState>
        where TState : StateBase, new()
    {
        private readonly IAsyncLock                    _asyncLock;
        private readonly IFileStorage<TState>.Factory _storageFactory;
        private readonly ILogger                       _logger;

        public FileStorageService(IAsyncLock asyncLock, IFileStorage<TState>.Factory storageFactory, ILogger logger)
        {
            _asyncLock     = asyncLock;
            _storageFactory = storageFactory;
            _logger        = logger;
        }

        public async Task<IFileStorage<TState>> OpenAsync()
        {
            // The lock is taken before the storage is built, and the storage then owns it, so
            // callers must dispose the returned storage to release it.
            var @lock = await _asyncLock.LockAsync();
            return _storageFactory(@lock, _logger);
        }
    }

    public abstract record StateBase
    {

		public DateTime? LastChangeDateTime { get; init; }

        /// <summary>
        /// Override to reject loaded content; ReadAsync replaces an invalid record with the empty
        /// value.
        /// </summary>
        public virtual bool IsValid() => true;
    }

    public abstract record StatePublishable : StateBase
    {
        public DateTime? LastPublishDateTime { get; init; }
    }
}
