/*
 * Deletes the file at a given path on disposal, first checking through IFilesService that it
 * exists.
 */
using System;
using CSharpFunctionalExtensions;

namespace Jalmetec.Tools
{
    public class TempFile : ITempFile
    {
        private readonly IFilesService _filesService;
        public string TempFilePath { get; }

        public TempFile(IFilesService filesService, string tempFilePath)
        {
            _filesService = filesService;
            TempFilePath = tempFilePath;
        }

        /// <summary>
        /// Dispose discards the Result from Bind, so it silently ignores a failed check or delete.
        /// </summary>
        public void Dispose() 
            => _filesService.FileExists(TempFilePath)
                .Bind(fileExists => !fileExists ? Result.Success() : _filesService.DeleteFile(TempFilePath));
    }

    public interface ITempFile : IDisposable
    {
        string TempFilePath { get; }
    }
}
