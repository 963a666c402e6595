/*
 * Downloads a URL to a local path with a conditional ETag request, using the local file cache both
 * to supply the stored ETag and to restore the file when the server reports no change. The ETag is
 * first read from the cache entry's tags and passed to the HTTP client. A not-modified answer
 * sends control to the cache to write its stored copy to the local path. A modified answer stores
 * the downloaded file in the cache with its new ETag. Download and cache failures come back as a
 * failed Result, not an exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Serilog;
using Brinefen.Common.Http;
using ZenveVia.Common.Tools.Logging;
using ZenveVia.Common.Tools.Services.LocalFileCacheService;

namespace ZenveVia.Common.Tools.Services.FileDownloadService
{
    public class FileDownloadCachingService : IFileDownloadCachingService
    {
        private readonly IFileCacheService _localFileCacheService;
        private readonly IBrinefenHttpClient _brinefenHttpClient;

        public FileDownloadCachingService(
            IFileCacheService localFileCacheService,
            IBrinefenHttpClient brinefenHttpClient)
        {
            _localFileCacheService = localFileCacheService;
            _brinefenHttpClient = brinefenHttpClient;
        }

        public async Task<Result<bool>> DownloadAndCacheAsync(string url,
            string localPath)
        {
            using var _ = LogScope.Push(true);

            var eTag = GetETagByUrl(url);

            Log.Debug($"Read ETag {eTag} for URL: {url} from local cache");

            // When the cache has no valid entry for the URL, eTag is null here, so the request
            // carries no stored tag.
            var downloadResult = await _brinefenHttpClient.DownloadFileWithETagAsync(url, localPath, eTag);

            if (downloadResult.IsSuccess)
            {
                if (!downloadResult.Value.Modified)
                {
                    Log.Debug("Url " + url + " hit the cache!");

                    // The server accepted the stored ETag, so the cached copy is written to
                    // localPath; this fails if the cache entry is gone or expired.
                    return GetFileFromCacheInternal(url, localPath);
                }

                Log.Debug("File " + url + " does not exist in the cache. Downloading...");

                // The URL is the cache key; the cache hashes it without its query string, so URLs
                // that differ only in the query share one entry.
                var result = _localFileCacheService.AddFileToCache(
                    url,
                    new()
                    {
                        { CommonCachedFileTags.ETag.ToString(), downloadResult.Value.ETag },
                    },
                    localPath);

                if (result.IsSuccess)
                {
                    Log.Debug("File " + url + " has been successfully added to the cache.");
                    return Result.Success(true);
                }
                else
                {
                    Log.Error("An error occurred during adding " + url + " to local cache: " + result.Error);
                    return Result.Failure<bool>(result.Error);
                }
            }
            else
            {
                Log.Error("An error occurred downloading file with ETag: " + downloadResult.Error);
                return Result.Failure<bool>(downloadResult.Error);
            }
        }

        private Result<bool> GetFileFromCacheInternal(string url, string localPath)
        {
            var result = _localFileCacheService.TryGetFile(url, localPath);

            if (!result.IsSuccess)
            {
                return Result.Failure<bool>(result.Error);
            }
            else
            {
                return Result.Success(true);
            }
        }

        private string GetETagByUrl(string url)
        {
            var result = _localFileCacheService.GetFileCacheStatus(url);

            if (!result.IsSuccess)
            {
                return null;
            }

            // On a dictionary, FirstOrDefault yields a default pair when no ETag tag exists, so
            // its Value is null in that case.
            return result.Value.MetaData.Tags.FirstOrDefault(x => x.Key == CommonCachedFileTags.ETag.ToString()).Value;
        }
    }
}
