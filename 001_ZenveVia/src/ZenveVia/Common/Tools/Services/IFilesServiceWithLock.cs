using System;
using System.IO;
using System.Threading;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools.Services;

/// <summary>
/// Contains several methods that helps to work with files using Mutex
/// </summary>
public interface IFilesServiceWithLock
{
    /// <summary>
    /// Write text to a file with a mutex
    /// </summary>
    Result<bool> WriteAllText(string dataFilePath, string data, Mutex mutex, TimeSpan timeout);
    /// <summary>
    /// Open a file with read permission using a mutex
    /// </summary>
    Result<Stream> OpenRead(string localPath, Mutex mutex, TimeSpan timeout);
    /// <summary>
    /// Encrypt a file with a mutex
    /// </summary>
    Result<bool> EncryptFileAndSave(string inputFile, string outputFile, string encryptionInfo, Mutex mutex, TimeSpan timeout);
    /// <summary>
    /// Decrypt a file with a mutex
    /// </summary>
    Result<bool> DecryptFileAndSave(string inputFile, string outputFile, string encryptionInfo, Mutex mutex, TimeSpan timeout);
    /// <summary>
    /// Delete a directory with a mutex
    /// </summary>
    Result<bool> DeleteDirectory(string path, Mutex mutex, TimeSpan timeout);
    /// <summary>
    /// Delete a file with a mutex
    /// </summary>
    Result<bool> DeleteFile(string file, Mutex mutex, TimeSpan timeout);
}
