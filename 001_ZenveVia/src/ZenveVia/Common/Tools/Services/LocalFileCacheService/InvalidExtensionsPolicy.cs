using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    /// <summary>
    /// Selects any file whose extension is not in AcceptableExtensions; the comparison includes the
    /// leading dot and is case-sensitive unless that set says otherwise.
    /// </summary>
    public class InvalidExtensionsPolicy : RetentionPolicyBase
    {
        public InvalidExtensionsPolicy(RetentionSettings settings) : base(settings)
        {
        }
        /// <summary>
        /// Method for applying retention policy for cache
        /// </summary>
        /// <param name="files"></param>
        /// <param name="filesToDelete"></param>
        public override void ApplyRetention(List<FileInfo> files, List<FileInfo> filesToDelete)
        {
            // Add files to be deleted if their extension is invalid
            foreach (var file in files.Where(f => !RetentionSettings.AcceptableExtensions.Contains(f.Extension)))
            {
                filesToDelete.Add(file);
            }
        }
    }
}
