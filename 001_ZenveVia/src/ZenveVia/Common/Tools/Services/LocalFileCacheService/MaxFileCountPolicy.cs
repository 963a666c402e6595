using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public class MaxFileCountPolicy : RetentionPolicyBase
    {
        public MaxFileCountPolicy(RetentionSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Method for applying retention policy for cache
        /// </summary>
        /// <param name="files"></param>
        /// <param name="filesToDelete"></param>
        public override void ApplyRetention(List<FileInfo> files, List<FileInfo> filesToDelete)
        {
            // Only files not chosen yet count, so files already dropped by an earlier policy do not
            // make room twice.
            while (files.Count(f => !filesToDelete.Contains(f)) > _settings.MaxFileCount)
            {
                filesToDelete.Add(files.First(f => !filesToDelete.Contains(f)));
            }
        }
    }
}
