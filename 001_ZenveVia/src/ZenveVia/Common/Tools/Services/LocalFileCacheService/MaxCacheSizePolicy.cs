/*
 * Adds files, oldest access first, to the deletions until the remaining files fit within
 * MaxCacheSize bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public class MaxCacheSizePolicy : RetentionPolicyBase
    {
        public MaxCacheSizePolicy(RetentionSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Method for applying retention policy for cache
        /// </summary>
        /// <param name="files"></param>
        /// <param name="filesToDelete"></param>
        public override void ApplyRetention(List<FileInfo> files, List<FileInfo> filesToDelete)
        {
            var totalSize = files.Sum(f => f.Length);
            long deletedSize = 0;

            // Example: sizes 40, 30 and 50 in access order total 120; with a limit of 100 the
            // first file is taken, leaving 80, and the loop stops. A total equal to the limit is
            // kept.
            while (totalSize - deletedSize > _settings.MaxCacheSize)
            {
                var fileToDelete = files.FirstOrDefault(f => !filesToDelete.Contains(f));

                if (fileToDelete == null)
                {
                    break;
                }

                deletedSize += fileToDelete.Length;
                filesToDelete.Add(fileToDelete);
            }
        }
    }
}
