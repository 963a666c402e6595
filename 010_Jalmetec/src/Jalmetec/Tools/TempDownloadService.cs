/*
 * Downloads a URL into a temporary location and returns a disposable handle that removes it again.
 * Files go either straight into the system temp folder, removed one by one by TempPath, or into a
 * fresh GUID subfolder under a shared base folder, which TempNestedPath deletes whole. All disk
 * checks and deletions go through the injected IFilesService. Every download runs through
 * ResultExt.TryAsync, so errors come back as Result values.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Flurl.Http;
using Jalmetec.Tools;
using ZenveVia.Common.Tools;
using Serilog;

namespace Jalmetec.Tools
{
    public class TempDownloadService : ITempDownloadService
    {
        private readonly IFilesService _filesService;

        /// <summary>
        /// Shared parent of every per-download folder that DownloadIntoTempDir creates.
        /// </summary>
        private static string BasePath => Path.Combine(Path.GetTempPath() + "brinefen");

        public TempDownloadService(IFilesService filesService)
        {
            _filesService = filesService;
        }


        public Task<Result<ITempPath>> DownloadIntoTempFile(string url)
        {
            return DownloadIntoTempFile(url, null, CancellationToken.None);
        }


        public Task<Result<ITempPath>> DownloadIntoTempFile(string url, CancellationToken cancellationToken = default)
        {
            return DownloadIntoTempFile(url, null, cancellationToken);
        }

        public Task<Result<ITempPath>> DownloadIntoTempFile(string url, string originalFileName,
                                                            CancellationToken cancellationToken = default)
        {
            async Task<ITempPath> Impl()
            {
                var tempFileName = Guid.NewGuid().ToString("d");
                // Example: originalFileName "report.pdf" gives "report_<guid>.pdf" and keeps the
                // extension; without a name the file is the bare GUID with no extension.
                if (StringHelper.IsNullOrWhiteSpace(originalFileName) == false)
                {
                    var originalTempName = Path.GetFileNameWithoutExtension(originalFileName);
                    var ext                 = Path.GetExtension(originalFileName);
                    tempFileName = originalTempName + "_" + tempFileName + ext;
                }

                var tempPath     = Path.GetTempPath();
                var tempFilePath = Path.Combine(tempPath, tempFileName);

                Log.Debug("DownloadTempFile: {url} -> {file}", url, tempFileName);

                // The cancellation token lets callers abort the transfer.
                await url.DownloadFileAsync(tempPath, tempFileName, cancellationToken: cancellationToken);

                // Disposing this handle deletes only the file, not the temp folder.
                return new TempPath(_filesService, tempFilePath);
            }

            return ResultExt.TryAsync(Impl, false, nameof(DownloadIntoTempFile));
        }

        public Task<Result<ITempPath>> DownloadIntoTempDir(string url)
        {
            return DownloadIntoTempDir(url, null);
        }

        public Task<Result<ITempPath>> DownloadIntoTempDir(string url, string fileNameTemplate)
        {
            async Task<Result<ITempPath>> Impl()
            {
                // The base folder is created on first use; a failed existence check ends the call
                // before anything is created.
                var basePathExistsResult = _filesService.DirectoryExists(BasePath);

                if (basePathExistsResult.IsFailure)
                {
                    return Result.Failure<ITempPath>(basePathExistsResult.Error);
                }

                if (basePathExistsResult.Value == false)
                {
                    _filesService.CreateDirectory(BasePath);
                }


                // Picks a GUID folder name, retrying on collision. Here i counts names that
                // already exist, so the loop stops at the first free name, at the first failed
                // check, or after 100 taken names.
                var  i = 0;
                string tempDirPath;
                do
                {
                    tempDirPath = Path.Combine(BasePath, Guid.NewGuid().ToString("d"));

                    basePathExistsResult = _filesService.DirectoryExists(tempDirPath);
                    if (basePathExistsResult.IsSuccess && basePathExistsResult.Value)
                    {
                        i++;
                    }
                    else
                    {
                        break;
                    }
                } while (i < 100);

                if (basePathExistsResult.IsFailure)
                {
                    return Result.Failure<ITempPath>(basePathExistsResult.Error);
                }

                if (basePathExistsResult.IsSuccess && basePathExistsResult.Value)
                {
                    // Reached only when all 100 probes found existing folders, so i is 100 here.
                    return Result.Failure<ITempPath>($"Can't create temp directory after {i} attempts.");
                }

                _filesService.CreateDirectory(tempDirPath);

                var randomName = Guid.NewGuid().ToString("d");

                // A template such as "update_{random}.zip" gets the GUID in place of {random}; a
                // null or empty template uses the bare GUID.
                var tempFileName = fileNameTemplate.IsNoe() ? randomName : fileNameTemplate.Replace("{random}", randomName);

                Log.Debug("DownloadTempFile: {url} -> {file}", url, tempFileName);

                await url.DownloadFileAsync(tempDirPath, tempFileName);

                // Disposing this handle removes the whole folder along with the file.
                return new TempNestedPath(_filesService, tempDirPath, tempFileName).AsResult<ITempPath>();
            }

            return ResultExt.TryAsync(Impl, false, nameof(DownloadIntoTempDir)).Bind(result => result);
        }
    }

    public class TempPath : ITempPath
    {
        private readonly IFilesService _filesService;

        public string TempFilePath { get; }

        public TempPath(IFilesService filesService, string tempFilePath)
        {
            _filesService = filesService;
            TempFilePath     = tempFilePath;
        }

        public void Dispose()
        {
            // Deletes only when the file is present; failed results from the check or the delete
            // are discarded.
            _filesService.FileExists(TempFilePath)
                         .Bind(fileExists => fileExists
                                                      ? _filesService.DeleteFile(TempFilePath)
                                                      : Result.Success());
        }
    }

    public class TempNestedPath : ITempPath
    {
        private readonly IFilesService _filesService;

        /// <summary>
        /// Rebuilt from the folder and file name on each access, so it always points inside the
        /// folder that Dispose deletes.
        /// </summary>
        public string TempFilePath => Path.Combine(DirPath, FileName);

        private string DirPath { get; }

        private string FileName { get; }

        public TempNestedPath(IFilesService filesService, string tempDirPath, string tempFileName)
        {
            _filesService = filesService;
            DirPath       = tempDirPath;
            FileName      = tempFileName;
        }

        public void Dispose()
        {
            // A failed delete is logged as a warning and not raised, which leaves the folder in
            // place.
            _filesService.DeleteDirectory(DirPath)
                         .TapError(x => Log.Warning("Unable to clean our temporary directory at path {path}. Reason: {reason}", DirPath, x));
        }
    }
}
