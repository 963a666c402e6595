/*
 * Contracts for downloading a URL into a temporary file or folder. Each download returns, wrapped
 * in a Result, a disposable handle that exposes the resulting path.
 */
using CSharpFunctionalExtensions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmetec.Tools
{
    public interface ITempPath : IDisposable
    {
        string TempFilePath { get; }
    }

    public interface ITempDownloadService
    {
        Task<Result<ITempPath>> DownloadIntoTempFile(string url, CancellationToken cancellationToken = default);
        /// <param name="originalFileName">Including file extension</param>
        Task<Result<ITempPath>> DownloadIntoTempFile(string url, string originalFileName, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike the file overloads, this one takes a file name template and no cancellation
        /// token.
        /// </summary>
        Task<Result<ITempPath>> DownloadIntoTempDir(string url, string fileNameTemplate);
    }
}
