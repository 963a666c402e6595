/*
 * Wraps common file and directory operations so each returns a CSharpFunctionalExtensions Result
 * instead of throwing, which lets callers chain them with Bind. Most members hand their work to
 * ResultExt.Try or ResultExt.TryAction with the method name. The last four members call Result.Try
 * directly, with an error handler built by ResultExt.LogWarning. No state is kept between calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools;

namespace Jalmetec.Tools
{
    public class FilesService : IFilesService
    {
        /// <summary>
        /// Directory.GetFiles runs first, so a missing directory or a bad pattern fails the whole
        /// call before any file is deleted. The out value of each per-file delete is discarded, so
        /// the Result does not say which files remained.
        /// </summary>
        public Result DeleteFilesByPattern(string directory, string pattern)
            => ResultExt.TryAction(() =>
            {
                string[] filesList = Directory.GetFiles(directory, pattern);
                foreach (string file in filesList)
                {
                    FileUtils.DeleteFileIfExistSafe(file, out _);
                }
            }, false, nameof(DeleteFilesByPattern));

        public Result DeleteFile(string filePath) 
            => ResultExt.TryAction(() => FileUtils.DeleteFileIfExist(filePath), false, nameof(DeleteFile));

        /// <summary>
        /// With overwrite left false, an existing destination makes File.Copy throw, which comes
        /// back as a failed Result.
        /// </summary>
        public Result CopyFile(string sourceFile, string destinationFile, bool overwrite = false)
            => ResultExt.TryAction(() => File.Copy(sourceFile, destinationFile, overwrite), false, nameof(CopyFile));

        public Result<string> ReadAllText(string path)
            => ResultExt.Try(() => FileUtils.ReadAllText(path), false, nameof(ReadAllText));

        public Result<byte[]> ReadAllBytes(string path)
            => ResultExt.Try(() => FileUtils.ReadAllBytes(path), false, nameof(ReadAllBytes));

        public Result WriteAllText(string path, string content)
            => ResultExt.TryAction(() => File.WriteAllText(path, content), false, nameof(WriteAllText));

        public Result WriteAllBytes(string path, byte[] content)
            => ResultExt.TryAction(() => File.WriteAllBytes(path, content), false, nameof(WriteAllBytes));
        
        public Result DeleteDirectory(string path)
            => ResultExt.TryAction(() => FileUtils.DeleteDirectoryIfExist(path), false, nameof(DeleteDirectory));

        /// <summary>
        /// File.Exists returns false instead of throwing for invalid or inaccessible paths, so
        /// false does not prove the file is absent.
        /// </summary>
        public Result<bool> FileExists(string path)
            => ResultExt.Try(() => File.Exists(path), false, nameof(FileExists));

        /// <summary>
        /// A missing directory counts as empty, so it yields true. A directory holding only one
        /// subfolder yields false, because subdirectories are file-system entries too; Any stops at
        /// the first entry.
        /// </summary>
        public Result<bool> DirectoryEmpty(string path)
            => Result.Try(
                () => !Directory.Exists(path) ||
                      !Directory.EnumerateFileSystemEntries(path).Any(),
                ResultExt.LogWarning(nameof(DirectoryEmpty)));

        /// <summary>
        /// File.ReadLines yields lines lazily, so errors raised while the caller enumerates fall
        /// outside Result.Try and throw normally.
        /// </summary>
        public Result<IEnumerable<string>> ReadLines(string path)
            => Result.Try(
                () => File.ReadLines(path),
                ResultExt.LogWarning(nameof(ReadLines)));

        public Result<bool> DirectoryExists(string path)
            => Result.Try(
                () => Directory.Exists(path),
                ResultExt.LogWarning(nameof(DirectoryExists)));

        public Result<IEnumerable<string>> EnumerateFiles(string path)
            => Result.Try(
                () => Directory.EnumerateFiles(path),
                ResultExt.LogWarning(nameof(EnumerateFiles)));
    }

    public interface IFilesService
    {
        Result DeleteFilesByPattern(string directory, string pattern);
        Result DeleteFile(string filePath);
        Result CopyFile(string sourceFile, string destinationFile, bool overwrite = false);
        Result<string> ReadAllText(string path);
        Result<byte[]> ReadAllBytes(string path);
        Result<IEnumerable<string>> ReadLines(string path);
        Result WriteAllText(string path, string content);
        Result WriteAllBytes(string path, byte[] content);
        Result<bool> FileExists(string path);
        Result DeleteDirectory(string path);
        Result<bool> DirectoryExists(string path);
        Result<bool> DirectoryEmpty(string path);
        Result<IEnumerable<string>> EnumerateFiles(string path);
    }
}
