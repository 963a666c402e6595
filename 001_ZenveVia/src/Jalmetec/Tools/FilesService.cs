/*
 * Exposes file-system operations behind IFilesService, mostly by delegating to FileUtils, File,
 * Directory or FileStream. Many operations come as a throwing form and a Try form, where the Try
 * form runs the same work inside a CSharpFunctionalExtensions Result so exceptions become failures
 * instead of propagating. The JSON helpers build on the text methods. ReadJson reads through
 * ReadAllText and then deserializes. WriteJson serializes through MakeJson with the shared
 * settings and then writes through WriteAllText. In both, a failed Result is thrown again as an
 * exception. Methods that return a Stream hand the open stream to the caller, who must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Extensions;
using Brinefen.Pal.Windows.IO;

namespace Jalmetec.Tools;

public class FilesService : IFilesService
{
    private static readonly Encoding DefaultEncoding = new UTF8Encoding(false, true);

    /// <summary>
    /// The out result of each delete is discarded, so the returned Result does not report which
    /// matching files were removed.
    /// </summary>
    public Result DeleteFilesByPattern(string directory, string pattern)
    {
        return ResultExt.TryAction(() =>
        {
            // Directory.GetFiles matches only the top directory, and it throws
            // DirectoryNotFoundException when the directory is missing, which ends up as a failed
            // Result.
            foreach (var filePath in Directory.GetFiles(directory, pattern))
                FileUtils.DeleteFileIfExistSafe(filePath, out _);
        }, false, "DeleteFilesByPattern");
    }

    public Result DeleteFile(string filePath)
    {
        return ResultExt.TryAction(() => { FileUtils.DeleteFileIfExist(filePath); }, false, "DeleteFile");
    }

    public Result MoveFile(string sourceFile, string destinationsFile)
    {
        return ResultExt.TryAction(() => { FileUtils.MoveFile(sourceFile, destinationsFile); }, false, "MoveFile");
    }

    public Result CopyFile(string sourceFile, string destinationFile, bool overwrite = false)
    {
        return ResultExt.TryAction(() => { FileUtils.CopyFile(sourceFile, destinationFile, overwrite); }, false,
            "CopyFile");
    }

    public Result CreateDirectory(string directory)
    {
        return ResultExt.TryAction(() => { FileUtils.CreateDirectoryIfNotExist(directory); }, false, "CreateDirectory");
    }

    public Result<string> ReadAllText(string path)
    {
        return ResultExt.Try(() => FileUtils.ReadAllText(path), false, "ReadAllText");
    }

    public Result<string> ReadAllText(string path, FileShare fileShare)
    {
        return ResultExt.Try(() => FileUtils.ReadAllText(path, fileShare), false, "ReadAllText");
    }

    public Task<Result<string>> ReadAllTextAsync(string path)
    {
        return ResultExt.TryAsync(() => FileUtils.ReadAllTextAsync(path), false, "ReadAllTextAsync");
    }

    public Task<Result<string>> ReadAllTextAsync(string path, FileShare fileShare)
    {
        return ResultExt.TryAsync(() => FileUtils.ReadAllTextAsync(path, fileShare), false, "ReadAllTextAsync");
    }

    /// <summary>
    /// Unlike TryReadAllBytes, this lets File exceptions such as FileNotFoundException propagate to
    /// the caller.
    /// </summary>
    public byte[] ReadAllBytes(string path)
    {
        return File.ReadAllBytes(path);
    }

    public Result<byte[]> TryReadAllBytes(string path)
    {
        return ResultExt.Try(() => File.ReadAllBytes(path), false, "TryReadAllBytes");
    }

    public Result<IReadOnlyCollection<string>> TryReadAllLines(string path)
    {
        // The string array from File.ReadAllLines is returned as the read-only collection, and a
        // failure carries the exception message as its error.
        return Result.Try<IReadOnlyCollection<string>>(() => File.ReadAllLines(path));
    }

    /// <summary>
    /// Deconstructs the Result from ReadAllText. A failure is thrown again as a plain Exception
    /// holding only the error text, so the original exception type is lost. Deserializing uses
    /// JsonConvert defaults, not JsonSerializerSettings, and its own exceptions propagate.
    /// </summary>
    public T ReadJson<T>(string path)
    {
        var (_, isFailure, value, error) = ReadAllText(path);

        if (isFailure)
            throw new Exception(error);

        return JsonConvert.DeserializeObject<T>(value);
    }

    /// <summary>
    /// Same flow as ReadJson, but it awaits ReadAllTextAsync.
    /// </summary>
    public async Task<T> ReadJsonAsync<T>(string path)
    {
        var (_, isFailure, value, error) = await ReadAllTextAsync(path);

        if (isFailure)
            throw new Exception(error);

        return JsonConvert.DeserializeObject<T>(value);
    }

    /// <summary>
    /// Catches both the read failure thrown again by ReadJson and any JsonConvert exception, and
    /// returns the message as the error.
    /// </summary>
    public Result<T> TryReadJson<T>(string path)
    {
        return Result.Try(() => ReadJson<T>(path));
    }

    /// <summary>
    /// Result.Try with a Task-returning delegate resolves to the asynchronous overload, so
    /// exceptions raised while the read is awaited are also turned into a failed Result.
    /// </summary>
    public Task<Result<T>> TryReadJsonAsync<T>(string path)
    {
        return Result.Try(() => ReadJsonAsync<T>(path));
    }

    /// <summary>
    /// A null encoding falls back to Encoding.Default, and the async, line and JSON writers below
    /// use the same fallback.
    /// </summary>
    public Result WriteAllText(string path, string content, Encoding encoding = null)
    {
        return ResultExt.TryAction(() => FileUtils.WriteAllText(path, content, encoding ?? Encoding.Default), false,
            "WriteAllText");
    }

    public Task<Result> WriteAllTextAsync(string path, string content, Encoding encoding = null)
    {
        return ResultExt.TryAsync(() => FileUtils.WriteAllTextAsync(path, content, encoding ?? Encoding.Default), false,
            "WriteAllTextAsync");
    }

    public Result WriteAllBytes(string path, byte[] content)
    {
        return ResultExt.TryAction(() => FileUtils.WriteAllBytes(path, content), false, "WriteAllBytes");
    }

    public Task<Result> WriteAllBytesAsync(string path, byte[] content)
    {
        return ResultExt.TryAsync(() => FileUtils.WriteAllBytesAsync(path, content), false, "WriteAllBytesAsync");
    }

    public Result WriteAllLines(string path, IEnumerable<string> content, Encoding encoding = null)
    {
        return ResultExt.TryAction(() => FileUtils.WriteAllLines(path, content, encoding ?? Encoding.Default), false,
            "WriteAllLines");
    }

    public Task<Result> WriteAllLinesAsync(string path, IEnumerable<string> content, Encoding encoding = null)
    {
        return ResultExt.TryAsync(() => FileUtils.WriteAllLinesAsync(path, content, encoding ?? Encoding.Default), false,
            "WriteAllLinesAsync");
    }

    /// <summary>
    /// Serializing runs before writing, so a serializer exception propagates from MakeJson
    /// unchanged, while a write failure is thrown again as a plain Exception with the error text.
    /// </summary>
    public void WriteJson<T>(string path, T obj, Encoding encoding = null)
    {
        var (_, isFailure, error) = WriteAllText(path, MakeJson(obj), encoding);

        if (isFailure)
            throw new Exception(error);
    }

    public async Task WriteJsonAsync<T>(string path, T obj, Encoding encoding = null)
    {
        var (_, isFailure, error) = await WriteAllTextAsync(path, MakeJson(obj), encoding);

        if (isFailure)
            throw new Exception(error);
    }

    /// <summary>
    /// Both serializer and write failures end up as a failed Result.
    /// </summary>
    public Result TryWriteJson<T>(string path, T obj, Encoding encoding = null)
    {
        return Result.Try(() => WriteJson(path, obj, encoding));
    }

    public Task<Result> TryWriteJsonAsync<T>(string path, T obj, Encoding encoding = null)
    {
        return ResultExt.TryAsync(() => WriteJsonAsync(path, obj, encoding), false, "TryWriteJsonAsync");
    }

    public Result DeleteDirectory(string path)
    {
        return ResultExt.TryAction(() => FileUtils.DeleteDirectoryIfExist(path), false, "DeleteDirectory");
    }

    /// <summary>
    /// File.Exists returns false instead of throwing for missing, invalid or inaccessible paths, so
    /// false does not tell these cases apart.
    /// </summary>
    public Result<bool> FileExists(string path)
    {
        return ResultExt.Try(() => File.Exists(path), false, "FileExists");
    }

    /// <summary>
    /// A missing directory counts as empty and returns true. Any stops at the first entry, so a
    /// large directory is not listed in full. Failure messages come from the handler that
    /// ResultExt.LogWarning returns.
    /// </summary>
    public Result<bool> DirectoryEmpty(string path)
    {
        return Result.Try(() => !Directory.Exists(path) || !Directory.EnumerateFileSystemEntries(path).Any(),
            ResultExt.LogWarning("DirectoryEmpty"));
    }

    public Result<bool> DirectoryExists(string path)
    {
        return Result.Try(() => Directory.Exists(path), ResultExt.LogWarning("DirectoryExists"));
    }

    /// <summary>
    /// File.GetLastWriteTimeUtc does not throw for a missing file; it returns a fixed placeholder
    /// time, so a success here does not prove that the file exists.
    /// </summary>
    public Result<DateTime> GetLastWriteTimeUtc(string path)
    {
        return Result.Try(() => File.GetLastWriteTimeUtc(path));
    }

    /// <summary>
    /// Filters the shared enumeration down to files and maps each one to its full path. No search
    /// pattern is applied, and each element stays a Result.
    /// </summary>
    public IEnumerable<Result<string>> EnumerateFiles(string path, bool recursive = false)
    {
        return EnumerateFileSystemInfos(path, recursive: recursive)
            .WhereValue(t => t is IFileInfo)
            .Map(t => t.FullName);
    }

    /// <summary>
    /// searchDirectory is passed on as the searchPattern argument of EnumerateFileSystemInfos.
    /// </summary>
    public IEnumerable<Result<string>> EnumerateDirectories(string path, string searchDirectory = null,
        bool recursive = false)
    {
        return EnumerateFileSystemInfos(path, searchDirectory, recursive)
            .WhereValue(t => t is IDirectoryInfo)
            .Map(t => t.FullName);
    }

    public IEnumerable<Result<IFileInfo>> EnumerateFileInfos(string path, bool recursive = false)
    {
        return EnumerateFileSystemInfos(path, recursive: recursive)
            .OfType<IFileSystemInfo, IFileInfo>();
    }

    /// <summary>
    /// DirectoryInfoWrap produces each entry as its own Result, and the file and directory variants
    /// above filter those Results.
    /// </summary>
    public IEnumerable<Result<IFileSystemInfo>> EnumerateFileSystemInfos(string path, string searchPattern = null,
        bool recursive = false)
    {
        return new DirectoryInfoWrap(path).TryEnumerateFileSystemInfos(searchPattern, recursive);
    }

    public Stream CreateFile(string path)
    {
        return CreateFile(path, true);
    }

    /// <summary>
    /// With overwrite, FileMode.Create truncates an existing file. Without it, CreateNew throws
    /// IOException if the file exists. FileShare.None keeps other openers out until the returned
    /// stream is disposed.
    /// </summary>
    public Stream CreateFile(string path, bool overwrite)
    {
        return new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite,
            FileShare.None);
    }

    public Stream OpenRead(string path)
    {
        return File.OpenRead(path);
    }

    public Stream OpenWrite(string path)
    {
        return OpenWrite(path, false);
    }

    /// <summary>
    /// FileMode.Open throws FileNotFoundException for a missing file, while OpenOrCreate creates
    /// it. Neither mode truncates, so writing fewer bytes than the file holds leaves the old tail
    /// in place.
    /// </summary>
    public Stream OpenWrite(string path, bool createIfMissing)
    {
        return new FileStream(path, createIfMissing ? FileMode.OpenOrCreate : FileMode.Open,
            FileAccess.Write,
            FileShare.None);
    }

    public Stream CreateFileStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
    {
        return new FileStream(path, fileMode, fileAccess, fileShare);
    }

    public Result<Stream> TryOpenRead(string path)
    {
        return Result.Try<Stream>(() => File.OpenRead(path));
    }

    /// <summary>
    /// File.OpenWrite also opens without truncating and creates a missing file.
    /// </summary>
    public Result<Stream> TryOpenWrite(string path)
    {
        return Result.Try<Stream>(() => File.OpenWrite(path));
    }

    /// <summary>
    /// File.Create truncates an existing file, like CreateFile with overwrite.
    /// </summary>
    public Result<Stream> TryCreateFile(string path)
    {
        return Result.Try<Stream>(() => File.Create(path));
    }

    public Result<Stream> TryCreateFileStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
    {
        return Result.Try(() => CreateFileStream(path, fileMode, fileAccess, fileShare));
    }

    public Result MoveDirectory(string sourceDirectory, string targetDirectory)
    {
        return Result.Try(() => FileUtils.MoveDirectory(sourceDirectory, targetDirectory));
    }

    public IFileInfo GetFileInfo(string path)
    {
        return new FileInfoWrap(path);
    }

    public Result<IFileInfo> TryGetFileInfo(string path)
    {
        return Result.Try(() => GetFileInfo(path));
    }

    /// <summary>
    /// ProductVersion is null when the file has no version resource, and a missing file throws
    /// FileNotFoundException.
    /// </summary>
    public string GetProductVersionInfo(string path)
    {
        return FileVersionInfo.GetVersionInfo(path).ProductVersion;
    }

    public Result<string> TryGetProductVersionInfo(string path)
    {
        return Result.Try(() => GetProductVersionInfo(path));
    }

    public string GetFullPath(string path)
    {
        return Path.GetFullPath(path);
    }

    public Result<string> TryGetFullPath(string path)
    {
        return Result.Try(() => GetFullPath(path));
    }

    /// <summary>
    /// Writes indented output using the settings declared at the end of the class. That static
    /// field is initialized before any method runs, so its position after the methods does not
    /// matter.
    /// </summary>
    private static string MakeJson<T>(T obj)
    {
        return JsonConvert.SerializeObject(obj, Formatting.Indented, JsonSerializerSettings);
    }

    public Result<bool> TryGetIsSymbolicLink(string path)
    {
        return Result.Try(() => FileUtils.IsSymbolicLink(path));
    }

    /// <summary>
    /// The ACL getters and setters pass straight through to FileUtils and turn exceptions into
    /// failed Results.
    /// </summary>
    public Result<DirectorySecurity> TryGetDirectoryAcl(string path)
    {
        return Result.Try(() => FileUtils.GetDirectoryAcl(path));
    }

    public Result TrySetDirectoryAcl(string path, DirectorySecurity acl)
    {
        return Result.Try(() => FileUtils.SetDirectoryAcl(path, acl));
    }

    public Result<FileSecurity> TryGetFileAcl(string path)
    {
        return Result.Try(() => FileUtils.GetFileAcl(path));
    }

    public Result TrySetFileAcl(string path, FileSecurity acl)
    {
        return Result.Try(() => FileUtils.SetFileAcl(path, acl));
    }

    /// <summary>
    /// JSON is written with camelCase names, and nulls are left out. Default values (0, false) are
    /// written, so a member whose initializer sets another value reads back as it was saved. The
    /// reader uses JsonConvert defaults, which match property names case-insensitively.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSerializerSettings = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        NullValueHandling = NullValueHandling.Ignore,
        DefaultValueHandling = DefaultValueHandling.Include
    };
}
