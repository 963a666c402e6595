/*
 * Caches files under a hash of their URL in a per-service folder below common application data.
 * Each entry is an AES-encrypted .dat file beside a JSON .meta file holding the tags and a
 * checksum of the plain content. A lookup needs both files and an unexpired .dat. Retrieval skips
 * decryption when the output already matches the checksum. A timer runs the executor's retention
 * policies at start and every seven hours, deleting the chosen files with their partner files.
 * Locked operations share one named mutex. A CryptographicException clears the whole cache when
 * adding, and only that entry when reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Brinefen.Common.Tools;
using Brinefen.Pal.Windows.IO;
using Newtonsoft.Json;
using ZenveVia.Common.Tools.Services.EncryptionService;
using Serilog;
using CSharpFunctionalExtensions;
using Jalmetec.Tools;
using ZenveVia.Common.Tools.Logging;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    /// <summary>
    /// Implementation of lightweight caching for small files from cloud
    /// </summary>
    public class FileCacheService : IFileCacheService, IDisposable
    {
        /// <summary>
        /// Because the mutex is named, every instance and process that opens the same name shares
        /// it, including ones with another serviceFolder, so work on different cache folders is
        /// still serialized.
        /// </summary>
        private readonly Mutex _mutex = new(false, "FileCacheService");

        /// <summary>
        /// GetEncryptionInfoString appends the .dat path to this text, so each cached file gets its
        /// own derived key, and a .dat file renamed or moved elsewhere can no longer be decrypted.
        /// </summary>
        private readonly string _encryptionInfo = "File cache service AES Encryption with HKDF";

        private readonly Timer cleanupTimer;

        private readonly string _cachePath;
        private readonly string _encryptionKeyPath;
        private readonly IFilesService _filesService;
        private readonly IFilesServiceWithLock _filesServiceWithLock;
        private readonly IEncryptionSecretManager _encryptionSecretManager;
        private readonly IRetentionPolicyExecutor _retentionPolicyExecutor;
        private readonly List<RetentionPolicyBase> _retentionPolicies;

        /// <summary>
        /// Each locked operation waits at most 30 seconds for the mutex and then returns a failure
        /// instead of blocking.
        /// </summary>
        private readonly TimeSpan _mutexTimeout = TimeSpan.FromSeconds(30);

        public FileCacheService(
            IFilesService filesService,
            IFilesServiceWithLock filesServiceWithLock,
            IEncryptionSecretManager encryptionSecretManager,
            IRetentionPolicyExecutor retentionPolicyExecutor,
            string serviceFolder = "main")
        {
            _filesService = filesService;
            _filesServiceWithLock = filesServiceWithLock;
            _encryptionSecretManager = encryptionSecretManager;
            _retentionPolicyExecutor = retentionPolicyExecutor;

            // Each serviceFolder value, such as ServiceType.BrinefenMain ("main") or
            // ServiceType.Overmind, gets its own cache folder, while all of them share the
            // encryption folder below.
            _cachePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Brinefen",
                "cache",
                serviceFolder);

            // This class only deletes this folder, in ClearCache, after an encryption failure.
            _encryptionKeyPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Brinefen",
                "encryption");

            // The policies are fetched once; the list is empty when the executor has no settings,
            // and cleanup then does nothing.
            _retentionPolicies = _retentionPolicyExecutor.GetRetentionPolicies();

            // A due time of zero runs the first cleanup at once on a thread-pool thread, possibly
            // while callers are already using the cache; later runs follow every seven hours.
            cleanupTimer = new Timer(CleanupCache, null, TimeSpan.Zero, TimeSpan.FromHours(7));
        }

        /// <summary>
        /// Adds file into filesystem with tag data and encryption for one url
        /// </summary>
        /// <param name="fileName">Identity of file and URL for grouping</param>
        /// <param name="tags">Tags related to file with any other information</param>
        /// <param name="localPath">Data with file itself</param>
        /// <returns>Success or error message if the operation failed</returns>
        public Result<bool> AddFileToCache(string fileName, Dictionary<string, string> tags, string localPath)
        {
            using var _ = LogScope.Push(true);

            try
            {
                // The id ignores the query string, so "a/b.zip?v=1" and "a/b.zip?v=2" overwrite
                // the same .dat and .meta pair.
                var id = GenerateFileId(fileName);

                Log.Debug($"Preparing to save file to the local cache: {id}");

                var dataFilePath = Path.Combine(_cachePath, id + ".dat");
                var metaDataFilePath = Path.Combine(_cachePath, id + ".meta");

                // Ensure the cache directory exists
                _filesService.CreateDirectory(_cachePath);

                // The .dat file is written before the .meta file, and a lookup counts an entry as
                // present only when both exist.
                var encryptionResult = _filesServiceWithLock.EncryptFileAndSave(
                    localPath,
                    dataFilePath,
                    GetEncryptionInfoString(dataFilePath),
                    _mutex,
                    _mutexTimeout
                );

                if (!encryptionResult.IsSuccess)
                {
                    return Result.Failure<bool>("Error writing cache file: " + dataFilePath + " - " + encryptionResult.Error);
                }

                // The checksum is taken from the plain source, not from the encrypted .dat, so
                // TryGetFile can compare it with an output file directly. If it failed, reading
                // Value throws, and the general catch below returns that as a failure.
                var checkSumResult = GetFileCheckSum(localPath);

                var metaData = JsonConvert.SerializeObject(
                    new CachedItemMetaData
                    {
                        Tags = tags,
                        CheckSum = checkSumResult.Value,
                        Encrypted = true
                    }
                );

                var metaDataWriteResult = _filesServiceWithLock.WriteAllText(
                    metaDataFilePath,
                    metaData,
                    _mutex,
                    _mutexTimeout
                );

                if (!metaDataWriteResult.IsSuccess)
                {
                    return Result.Failure<bool>("Error writing meta data file: " + metaDataWriteResult.Error);
                }

                return Result.Success(true);
            }
            catch (CryptographicException ex)
            {
                // EncryptFileAndSave rethrows CryptographicException, so it arrives here; every
                // entry and the encryption folder are removed, not just this one.
                ClearCache();
                return Result.Failure<bool>("Error encrypting file: " + ex.ToString());
            }
            catch (Exception ex)
            {
                return Result.Failure<bool>("Error adding file to cache: " + ex.ToString());
            }
        }

        /// <summary>
        /// Getting file cache status
        /// </summary>
        /// <param name="url">File identity in cache</param>
        /// <returns>Success and file cache status of error if the operation fails</returns>
        public Result<CachedItemInfo> GetFileCacheStatus(string url)
        {
            using var _ = LogScope.Push(true);

            try
            {
                var id = GenerateFileId(url);

                var dataFilePath = Path.Combine(_cachePath, id + ".dat");
                var metaDataFilePath = Path.Combine(_cachePath, id + ".meta");

                if (!_filesService.FileExists(dataFilePath).Value
                    || !_filesService.FileExists(metaDataFilePath).Value)
                {
                    return Result.Failure<CachedItemInfo>("File not found.");
                }

                // Expiry is judged from the .dat file's last access, which decryption refreshes;
                // an expired file stays on disk until cleanup deletes it.
                if (IsExpired(dataFilePath))
                {
                    return Result.Failure<CachedItemInfo>("File has expired.");
                }

                // Only opening the .meta file is under the mutex; the JSON is read after the mutex
                // has been released.
                var streamResult = _filesServiceWithLock.OpenRead(metaDataFilePath, _mutex, _mutexTimeout);

                if (!streamResult.IsSuccess)
                {
                    return Result.Failure<CachedItemInfo>(streamResult.Error);
                }

                using var stream = streamResult.Value;
                using var streamReader = new StreamReader(stream);
                using var reader = new JsonTextReader(streamReader);

                var serializer = new JsonSerializer();

                var metadata = serializer.Deserialize<CachedItemMetaData>(reader);

                // Newtonsoft returns null when the stream holds no JSON, for example an empty
                // .meta file.
                if (metadata == null)
                {
                    return Result.Failure<CachedItemInfo>("Failed to load metadata.");
                }

                return Result.Success(new CachedItemInfo(CacheStatus.Ok, metadata));
            }
            catch (Exception ex)
            {
                return Result.Failure<CachedItemInfo>("Error retrieving file from cache: " + ex.ToString());
            }
        }

        /// <summary>
        /// Tries to get file from the cache path
        /// </summary>
        /// <param name="url">Urls is the main identity</param>
        /// <param name="outputPath">Output file path</param>
        /// <returns>Success or the error message if the operation failed</returns>
        public Result<bool> TryGetFile(string url, string outputPath)
        {
            using var _ = LogScope.Push(true);

            // The id and path are built before the try so the decryption catch can delete this
            // pair; an empty or whitespace URL makes GetBaseUrl throw ArgumentException, which
            // escapes to the caller.
            var id = GenerateFileId(url);
            var dataFilePath = Path.Combine(_cachePath, id + ".dat");
            try
            {
                var fileMetadata = GetFileCacheStatus(url);

                if (!fileMetadata.IsSuccess)
                {
                    return Result.Failure<bool>(fileMetadata.Error);
                }

                // A missing output file makes the checksum fail, so the code falls through to
                // decryption; an output with the same SHA-1 as the original is left untouched.
                var fileCheckSum = GetFileCheckSum(outputPath);

                if (fileCheckSum.IsSuccess && fileCheckSum.Value == fileMetadata.Value.MetaData.CheckSum)
                {
                    return Result.Success(true);
                }

                // The key info is built from the same .dat path as in AddFileToCache; decryption
                // also refreshes the .dat file's access time.
                return _filesServiceWithLock.DecryptFileAndSave(
                    dataFilePath,
                    outputPath,
                    GetEncryptionInfoString(dataFilePath),
                    _mutex,
                    _mutexTimeout
                );
            }
            catch (CryptographicException ex)
            {
                Log.Warning(ex, "Error getting cached file due to decryption issue");
                // Only this entry's .dat and .meta pair is removed, unlike AddFileToCache, which
                // clears the whole cache on the same exception.
                DeleteFilePair(new FileInfo(dataFilePath));
                return Result.Failure<bool>("Error getting cached file due to decryption issue: " + ex.ToString());
            }
            catch (Exception ex)
            {
                return Result.Failure<bool>("Error retrieving file: " + ex.ToString());
            }
        }

        public void Dispose()
        {
            // Disposing the timer stops further cleanup runs; a callback already running is not
            // waited for.
            cleanupTimer?.Dispose();
            // Each instance holds its own handle to the named mutex, so disposing it leaves the
            // other instances working.
            _mutex.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the Base64 SHA-1 of the file's content, read without the mutex; a missing or
        /// unopenable file gives a failure.
        /// </summary>
        private Result<string> GetFileCheckSum(string file)
        {
            var existsResult = _filesService.FileExists(file);
            if (!existsResult.IsSuccess)
            {
                return Result.Failure<string>(existsResult.Error);
            }

            var result = _filesService.TryOpenRead(file);

            if (!result.IsSuccess)
            {
                return Result.Failure<string>(result.Error);
            }

            using (var fileStream = result.Value)
            {
                return Result.Success(HashUtilities.ComputeHash(fileStream, HashingAlgorithm.SHA1).ToBase64());
            }
        }

        private bool IsExpired(string fileName)
        {
            var isExpired = false;

            if (_retentionPolicyExecutor.RetentionEnable)
            {
                var fileInfo = _filesService.GetFileInfo(fileName);
                // Example: TtlMinutes 60 and a last access 61 minutes ago give 61 > 60, so the
                // entry has expired; at exactly 60 minutes it is still valid.
                isExpired = (DateTime.UtcNow - fileInfo.LastAccessTimeUtc).TotalMinutes > _retentionPolicyExecutor.RetentionSettings.TtlMinutes;
            }

            return isExpired;
        }

        private string GetEncryptionInfoString(string fileName)
        {
            // Example: a .dat path P gives "File cache service AES Encryption with HKDF: P", so
            // the key depends on the full path, not only on the id.
            return _encryptionInfo + ": " + fileName;
        }

        private string GenerateFileId(string input)
        {
            // Computes a hash of the URL to use as a filename
            var hash = HashUtilities.ComputeHash(Encoding.UTF8.GetBytes(GetBaseUrl(input)), HashingAlgorithm.SHA1);
            // SHA-1 yields 20 bytes, so the id is always 40 lowercase hex characters once
            // BitConverter's dashes are removed.
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        private string GetBaseUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("Url cannot be null or empty", nameof(url));
            }

            // Example: "a/b.zip?v=2" has '?' at index 7, so Substring(0, 7) returns "a/b.zip";
            // without '?' the whole URL is used.
            var indexOfQuery = url.IndexOf('?');

            if (indexOfQuery < 0)
            {
                return url;
            }

            return url.Substring(0, indexOfQuery);
        }

        /// <summary>
        /// Runs on a timer thread, where an unhandled exception would end the process, so every
        /// error, including a missing cache folder, is only logged.
        /// </summary>
        private void CleanupCache(object state)
        {
            using var _ = LogScope.Push(true);

            try
            {
                if (!_retentionPolicyExecutor.RetentionEnable)
                {
                    return;
                }

                // Apply retention policies if any are set
                if (_retentionPolicies.Count > 0)
                {
                    // .meta files are left out of the list; sorting oldest access first makes the
                    // count and size policies drop the least recently used files first.
                    var files = new DirectoryInfo(_cachePath).EnumerateFiles().Where(f => f.Extension != ".meta")
                                .OrderBy(f => f.LastAccessTime).ToList();  // Get files sorted by least recently accessed

                    var filesToDelete = new List<FileInfo>();
                    foreach (var policy in _retentionPolicies)
                    {
                        // Policies run in the executor's order: invalid extension, missing
                        // partner, expired, file count, total size.
                        policy.ApplyRetention(files, filesToDelete);

                        // Remove those seleted for deletion already so they don't get down the line after Lru
                        files.RemoveAll(file => filesToDelete.Contains(file));
                    }

                    Log.Debug($"{filesToDelete.Count} files will be deleted from the cache");

                    foreach (var file in filesToDelete)
                    {
                        DeleteFilePair(file);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("An error occurred while cleaning up the cache: " + ex.Message);
            }
        }

        private void DeleteFilePair(FileInfo file)
        {
            var metaFileName = Path.GetFileNameWithoutExtension(file.Name) + ".meta"; // Generate the corresponding .meta filename
            // DirectoryName is null only for a root path; the cache folder is used as a fallback.
            var metaPath = Path.Combine(file.DirectoryName ?? _cachePath, metaFileName);  // Combine the directory path with the .meta filename

            // Both Results are ignored; the .meta file goes first, so the entry stops counting as
            // present before its data is removed.
            _filesServiceWithLock.DeleteFile(metaPath, _mutex, _mutexTimeout);
            _filesServiceWithLock.DeleteFile(file.FullName, _mutex, _mutexTimeout);
        }

        private void ClearCache()
        {
            Log.Information("Clearing the cache due to encryption failure");

            // DeleteDirectory moves a folder to temp when it cannot delete it, so both paths end
            // up empty in either case.
            _filesServiceWithLock.DeleteDirectory(_cachePath, _mutex, _mutexTimeout);
            _filesServiceWithLock.DeleteDirectory(_encryptionKeyPath, _mutex, _mutexTimeout);
        }
    }
}
