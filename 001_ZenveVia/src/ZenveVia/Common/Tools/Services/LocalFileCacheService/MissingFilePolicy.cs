/*
 * Marks .dat files that have no .meta partner, and .meta files that have no .dat partner, found by
 * listing the folder again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public class MissingFilePolicy : RetentionPolicyBase
    {
        public MissingFilePolicy(RetentionSettings settings) : base(settings)
        {
        }

        public override void ApplyRetention(List<FileInfo> files, List<FileInfo> filesToDelete)
        {
            // Check for .dat files without corresponding .meta files
            foreach (var file in files)
            {
                var metaFileName = Path.GetFileNameWithoutExtension(file.Name) + ".meta";
                // File.Exists is checked without the cache mutex, so a pair still being written at
                // this moment can be marked.
                if (!File.Exists(Path.Combine(file.DirectoryName, metaFileName)))
                {
                    filesToDelete.Add(file);
                }
            }

            // Check for .meta files without corresponding .dat files
            if (files.Count > 0)
            {
                var currentDirectory = new DirectoryInfo(Path.GetDirectoryName(files[0].FullName));
                // The list passed by CleanupCache excludes .meta files, so they are found here by
                // enumerating the directory.
                var metaFiles = currentDirectory.EnumerateFiles().Where(f => f.Extension == ".meta");
                foreach (var metaFile in metaFiles)
                {
                    var correspondingDatFile = Path.GetFileNameWithoutExtension(metaFile.Name) + ".dat";
                    if (!File.Exists(Path.Combine(metaFile.DirectoryName, correspondingDatFile)))
                    {
                        filesToDelete.Add(metaFile);
                    }
                }
            }
        }
    }
}
