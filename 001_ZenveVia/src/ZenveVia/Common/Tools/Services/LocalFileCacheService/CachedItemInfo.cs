/*
 * Pairs a cache entry's status with its stored metadata; FileCacheService.GetFileCacheStatus
 * builds it only with CacheStatus.Ok.
 */
namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public sealed class CachedItemInfo
    {
        public CachedItemInfo(CacheStatus cacheItemStatus, CachedItemMetaData metaData)
        {
            MetaData = metaData;
            CacheItemStatus = cacheItemStatus;
        }

        public CachedItemMetaData MetaData { get; }
        public CacheStatus CacheItemStatus { get; }
    }
}
