using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Brinefen.Pal.Windows.IO;

namespace Jalmetec.Tools;

/// <summary>
/// The members of FilesService, so file work can be injected and substituted.
/// </summary>
public interface IFilesService
{
    Result DeleteFilesByPattern(string directory, string pattern);
    Result DeleteFile(string filePath);
    Result MoveFile(string sourceFile, string destinationsFile);
    Result CopyFile(string sourceFile, string destinationFile, bool overwrite = false);
    Result CreateDirectory(string directory);
    Result<string> ReadAllText(string path);
    Result<string> ReadAllText(string path, FileShare fileShare);
    Task<Result<string>> ReadAllTextAsync(string path);
    Task<Result<string>> ReadAllTextAsync(string path, FileShare fileShare);
    byte[] ReadAllBytes(string path);
    Result<byte[]> TryReadAllBytes(string path);
    Result<IReadOnlyCollection<string>> TryReadAllLines(string path);
    T ReadJson<T>(string path);
    Task<T> ReadJsonAsync<T>(string path);
    Result<T> TryReadJson<T>(string path);
    Task<Result<T>> TryReadJsonAsync<T>(string path);
    Result WriteAllText(string path, string content, Encoding encoding = null);
    Task<Result> WriteAllTextAsync(string path, string content, Encoding encoding = null);
    Result WriteAllBytes(string path, byte[] content);
    Task<Result> WriteAllBytesAsync(string path, byte[] content);
    Result WriteAllLines(string path, IEnumerable<string> content, Encoding encoding = null);
    Task<Result> WriteAllLinesAsync(string path, IEnumerable<string> content, Encoding encoding = null);
    void WriteJson<T>(string path, T obj, Encoding encoding = null);
    Task WriteJsonAsync<T>(string path, T obj, Encoding encoding = null);
    Result TryWriteJson<T>(string path, T obj, Encoding encoding = null);
    Task<Result> TryWriteJsonAsync<T>(string path, T obj, Encoding encoding = null);
    Result DeleteDirectory(string path);
    Result<bool> FileExists(string path);
    Result<bool> DirectoryEmpty(string path);
    Result<bool> DirectoryExists(string path);
    Result<DateTime> GetLastWriteTimeUtc(string path);
    IEnumerable<Result<string>> EnumerateFiles(string path, bool recursive = false);
    IEnumerable<Result<string>> EnumerateDirectories(string path, string searchDirectory = null, bool recursive = false);
    IEnumerable<Result<IFileInfo>> EnumerateFileInfos(string path, bool recursive = false);
    IEnumerable<Result<IFileSystemInfo>> EnumerateFileSystemInfos(string path, string searchPattern = null, bool recursive = false);
    Stream CreateFile(string path);
    Stream CreateFile(string path, bool overwrite);
    Stream OpenRead(string path);
    Stream OpenWrite(string path);
    Stream OpenWrite(string path, bool createIfMissing);
    Stream CreateFileStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);
    Result<Stream> TryOpenRead(string path);
    Result<Stream> TryOpenWrite(string path);
    Result<Stream> TryCreateFile(string path);
    Result<Stream> TryCreateFileStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);
    Result MoveDirectory(string sourceDirectory, string targetDirectory);
    IFileInfo GetFileInfo(string path);
    Result<IFileInfo> TryGetFileInfo(string path);
    string GetProductVersionInfo(string path);
    Result<string> TryGetProductVersionInfo(string path);
    string GetFullPath(string path);
    Result<string> TryGetFullPath(string path);
    Result<bool> TryGetIsSymbolicLink(string path);
    Result<DirectorySecurity> TryGetDirectoryAcl(string path);
    Result TrySetDirectoryAcl(string path, DirectorySecurity acl);
    Result<FileSecurity> TryGetFileAcl(string path);
    Result TrySetFileAcl(string path, FileSecurity acl);
}
