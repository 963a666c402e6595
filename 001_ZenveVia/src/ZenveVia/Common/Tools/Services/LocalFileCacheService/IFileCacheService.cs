using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService;

/// <summary>
/// Outcomes of checking a cached entry: data missing, metadata missing, past its TTL, or content
/// that does not match the stored checksum.
/// </summary>
public enum CacheStatus
{
    Ok,
    NotFound,
    NoMetadata,
    Expired,
    ChecksumMismatch
}

/// <summary>
/// Well-known keys for the tags dictionary. ETag lets a cached file be matched against the server's
/// entity tag.
/// </summary>
public enum CommonCachedFileTags
{
    ETag
}

public interface IFileCacheService
{
    /// <summary>
    /// Adds a Temp file into the cache
    /// </summary>
    /// <param name="fileName">File name does NOT need extension. Function will autodetect it and rename any non conforming extension to .dat & .meta</param>
    /// <param name="localPath">Where resides the data that needs to be encrypted and cached</param>
    /// <param name="tags">An optional dictionary to match against</param>
    /// <returns>Result -> true if success, false if failure</returns>
    Result<bool> AddFileToCache(string fileName, Dictionary<string, string>? tags, string localPath);
    
    /// <summary>
    /// Retrieves the metadata of a particular Cached File
    /// </summary>
    /// <param name = "fileName" > File name does NOT need extension. Function will autodetect it and rename any non conforming extension to .dat & .meta</param>
    /// <returns>Result -> (CacheStatus, CachedItemInfo) => where CachedItemInfo will be default on error</returns>
    Result<CachedItemInfo> GetFileCacheStatus(string fileName);
    
    /// <summary>
    /// Try to get from cache or downloads directly
    /// </summary>
    /// <param name="url">The remote URL to the file that will be placed on the cache</param>
    /// <param name="outputPath">Where the file will be stored</param>
    /// <returns>Result -> true if download/Gate hit was a success, false if any failure ocurred</returns>
    Result<bool> TryGetFile(string url, string outputPath);
}

/// <summary>
/// Exposes the retention settings and policies for the cache. RetentionEnable is the switch for
/// applying them.
/// </summary>
public interface IRetentionPolicyExecutor
{
    // RetentionPolicy Accessors
    bool RetentionEnable { get; }
    List<RetentionPolicyBase> GetRetentionPolicies();

    RetentionSettings RetentionSettings { get; }
}
