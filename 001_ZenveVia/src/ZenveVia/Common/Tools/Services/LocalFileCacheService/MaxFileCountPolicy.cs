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
            // Counts filesToDelete entries, including ones that are not in files; First throws if
            // no candidate remains.
            while (files.Count - filesToDelete.Count > _settings.MaxFileCount)
            {
                filesToDelete.Add(files.First(f => !filesToDelete.Contains(f)));
            }
        }
    }
}
