/*
 * Holds cache retention limits, fixed once through the primary constructor; AcceptableExtensions,
 * shared by all instances, lists the two file extensions.
 */
using System.Collections.Generic;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService;

public class RetentionSettings(int ttlMinutes, int maxFileCount, long maxCacheSize, bool retentionEnable)
{
    public int TtlMinutes { get; } = ttlMinutes;
    public int MaxFileCount { get; } = maxFileCount;
    public long MaxCacheSize { get; } = maxCacheSize;
    public bool RetentionEnable { get; } = retentionEnable;

    public static readonly List<string> AcceptableExtensions = [".dat", ".meta"];
}
