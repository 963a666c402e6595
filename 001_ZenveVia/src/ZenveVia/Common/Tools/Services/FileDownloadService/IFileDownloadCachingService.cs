using System.Threading.Tasks;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools.Services.FileDownloadService;

/// <summary>
/// Contract for fetching a remote file to localPath and placing it in the local file cache in the
/// same step.
/// </summary>
public interface IFileDownloadCachingService
{
    /// <summary>
    /// Downloads a file and caches it using the caching service
    /// </summary>
    /// <param name="url">URL from where we will be downloading the file</param>
    /// <param name="localPath">Where the file will be stored on the local machine</param>
    Task<Result<bool>> DownloadAndCacheAsync(string url, string localPath);
}
