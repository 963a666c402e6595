/*
 * Checks for and extracts resources embedded in the assembly that holds ResourceManager, writing a
 * resource to disk in place of any existing file.
 */
using System;
using System.IO;
using ZenveVia.Common.Tools;

namespace Jalmetec
{
    public class ResourceManager
    {
        public static bool IsResourceExists(string resourceName)
        {
            try
            {
                using (var stream = typeof(ResourceManager).Assembly.GetManifestResourceStream(resourceName))
                {
                    // An empty resource counts as absent, and any exception while opening it also
                    // gives false.
                    return stream != null && stream.Length > 0;
                }
            }
            catch
            {
                return false;
            }
        }

        public static void ExtractToFile(string resourceName, string filePath)
        {
            // The stream is disposed when the method ends, also when writing throws; a missing
            // resource throws before any file is touched.
            using var stream = typeof(ResourceManager).Assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                throw new Exception($"Resource {resourceName} is not found in {typeof(ResourceManager).Assembly.FullName}.");
            }

            // The whole resource is read into memory before the old file is deleted, so a read
            // error leaves the existing file in place.
            var buffer = new byte[(int)stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            FileUtils.DeleteFileIfExist(filePath);
            File.WriteAllBytes(filePath, buffer);
        }
    }
}
