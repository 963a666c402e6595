/*
 * Extracts a zip archive into a folder, skips any entry that would resolve outside that folder,
 * then deletes the archive. Exceptions are caught and logged, so callers get no failure signal.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace PeltaVio
{
    public static class Zipper
    {
        public static void UnZip(string zipFile, string folderPath)
        {

            DebugHandler.write_debug("Unzipping file", DebugType.Info, null);
            DebugHandler.write_debug("Zipfile: " + zipFile, DebugType.Info, null);
            DebugHandler.write_debug("Destination: " + folderPath, DebugType.Info, null);
            try
            {
             
                // Extract the contents of zip filel
                using (ZipFile zip = ZipFile.Read(zipFile))
                {
                    // A null or empty folder means the current directory.
                    string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
                    foreach (ZipEntry e in zip)
                    {
                        if (!IsInsideFolder(basePath, e.FileName))
                        {
                            DebugHandler.write_debug("Skipping entry outside destination: " + e.FileName, DebugType.ERROR, null);
                            continue;
                        }
                        e.Extract(folderPath, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                // Runs only when no exception occurred, so a failed run keeps the archive. Skipped
                // entries do not prevent deletion.
                File.Delete(zipFile);
            }
            catch (Exception ex)
            {
                DebugHandler.write_debug("Error unzipping: " + ex.Message, DebugType.ERROR, null);
            }
        }

        private static bool IsInsideFolder(string basePath, string entryName)
        {
            // The trailing separator keeps /data/out2 from passing as inside /data/out. Example:
            // root /data/out/ with entry ../x.txt resolves to /data/x.txt and fails the check.
            string root = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }


    }


}
