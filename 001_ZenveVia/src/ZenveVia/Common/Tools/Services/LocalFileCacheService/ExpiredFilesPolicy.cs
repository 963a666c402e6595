/*
 * Marks cache files whose last access is more than TtlMinutes in the past.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public class ExpiredFilesPolicy : RetentionPolicyBase
    {
        public ExpiredFilesPolicy(RetentionSettings settings) : base(settings)
        {
        }
        /// <summary>
        /// Method for applying retention policy for cache
        /// </summary>
        /// <param name="files"></param>
        /// <param name="filesToDelete"></param>
        public override void ApplyRetention(List<FileInfo> files, List<FileInfo> filesToDelete)
        {
            // Example: TtlMinutes 60 at 12:00 gives a cutoff of 11:00, so a file last accessed at
            // 10:59 is added and one accessed at 11:00 is kept.
            var expirationTime = DateTime.Now.AddMinutes(-_settings.TtlMinutes);
            filesToDelete.AddRange(files.Where(f => f.LastAccessTime < expirationTime));
        }
    }
}
