/*
 * Maintains shop branding on the machine: a desktop shortcut to the runner executable, plus an
 * icon and a logo in the Images folder from PathUtils.ToProgramDataPath. UpdateShortcut uses the
 * logo.ico that DownloadIconAndLogo writes. If the icon has not been downloaded, the shortcut
 * falls back to the executable's own icon. Downloads try the optional caching service first and
 * then a plain web client, landing in a temp file that is moved into place and opened for read
 * access by everyone. Errors are logged rather than thrown.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Services.FileDownloadService;
using CSharpFunctionalExtensions;
using IWshRuntimeLibrary;
using Serilog;

namespace Jalmetec.Tools.Services
{
    public class BrandingService
    {
        /// <summary>
        /// When null or empty, the product name is used for the shortcut's file name and
        /// description.
        /// </summary>
        private readonly string _shopName;
        /// <summary>
        /// Optional. When null, DownloadFile goes straight to the web client download.
        /// </summary>
        private readonly IFileDownloadCachingService _downloadManager;

        public BrandingService(string shopName, IFileDownloadCachingService downloadManager = null)
        {
            _shopName = shopName;
            _downloadManager = downloadManager;
        }

        /// <summary>
        /// Example: shop name "Acme" gives Desktop\Acme.lnk. With isUpdating true an existing
        /// shortcut is only replaced; with false a missing one is created. Every exception is
        /// logged and swallowed.
        /// </summary>
        public void UpdateShortcut(string appPath, bool isUpdating = true)
        {
            string deleteError = default;
            try
            {
                var shopName = string.IsNullOrEmpty(_shopName) ? ProductNameProvider.Instanse.Name : _shopName;

                var shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"{shopName}.lnk");

                if (!File.Exists(shortcutPath) && isUpdating)
                {
                    Log.Debug("Desktop shortcut doesn't exists. Updating skipped.");
                    return;
                }

                Log.Debug($"Update shortcut by '{shortcutPath}' path.");

                // The old shortcut is removed first. A failed delete is only logged, and creation
                // continues.
                if (!shortcutPath.DeleteFileSafe(ref deleteError))
                {
                    Log.Warning($"Can't delete shortcut: {deleteError}");
                }

                // The executable name always comes from the product name, even when a shop name
                // overrides the shortcut name.
                var targetApp = Path.Combine(appPath, $"{ProductNameProvider.Instanse.Name}.App.Runner.exe");

                var orderIconPath = Path.Combine(PathUtils.ToProgramDataPath("Images"), "logo.ico");

                // Without a downloaded icon, the executable itself supplies the shortcut icon.
                if (!File.Exists(orderIconPath))
                {
                    Log.Error("Icon path not found for shortcut, moving on");
                    orderIconPath = targetApp;
                }

                // If WshShell does not return an IWshShortcut, the method stops here, after the
                // old shortcut has already been deleted.
                if (new WshShell().CreateShortcut(shortcutPath) is not IWshRuntimeLibrary.IWshShortcut cut)
                {
                    Log.Error("Shortcut is not created using WshShell");
                    return;
                }

                cut.TargetPath = $"file:///{targetApp}";
                cut.WindowStyle = 1;
                cut.Description = shopName;
                cut.WorkingDirectory = Path.GetDirectoryName(targetApp);
                cut.IconLocation = orderIconPath;
                // The runner is launched with the -r argument.
                cut.Arguments = " -r";

                cut.Save();

                Log.Information($"Shortcut created: path: {shortcutPath}, appPath: {targetApp}, iconPath: {orderIconPath}");
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error creating shortcut.");
            }
        }

        /// <summary>
        /// Creates the Images folder if needed, then fetches the icon and the logo independently. A
        /// skipped or failed icon does not stop the logo attempt.
        /// </summary>
        public void DownloadIconAndLogo(string brandingIconUrl, string brandingLogoUrl)
        {
            try
            {
                var brandingPath = PathUtils.ToProgramDataPath("Images");
                if (!Directory.Exists(brandingPath))
                {
                    Directory.CreateDirectory(brandingPath);
                }

                TryDownload(brandingPath, brandingIconUrl, "logo.ico");
                TryDownload(brandingPath, brandingLogoUrl, "logo.png");
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error during update logo and/or icon");
            }
        }

        /// <summary>
        /// Null, empty or non-absolute URLs are skipped with a warning. The returned Result of the
        /// download and move is not inspected here.
        /// </summary>
        private void TryDownload(string basePath, string url, string file)
        {
            if (String.IsNullOrEmpty(url))
            {
                Log.Warning("Can't download branding {file}, because the url is empty.", file);
                return;
            }

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                Log.Warning("Can't download branding {file}, because the url is ill-formed ({url}).", file, url);
                return;
            }

            DownloadFile(uri)
                .TapTry(tempFile =>
                {
                    // Any file already at the destination is deleted before the temp file is moved
                    // in. A failed delete is only logged.
                    var sourcePath = Path.Combine(basePath, file);
                    if (!sourcePath.DeleteFileIfExistSafe(out string error))
                    {
                        Log.Warning($"Can't delete '{sourcePath}': {error}");
                    }

                    tempFile.MoveFile(sourcePath);

                    GrantPermissionToFile(sourcePath);

                    Log.Information("Downloaded {file} from {url}", file, uri);
                });
        }

        /// <summary>
        /// Adds an allow rule granting the world SID (Everyone) ReadAndExecute on the path. Any
        /// error is logged and ignored.
        /// </summary>
        private static void GrantPermissionToFile(string path)
        {
            try
            {
                var fileInfo = new DirectoryInfo(path);
                var fileSecurity = fileInfo.GetAccessControl();

                fileSecurity.AddAccessRule(
                    new FileSystemAccessRule(
                        new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        FileSystemRights.ReadAndExecute,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.NoPropagateInherit,
                        AccessControlType.Allow)
                );
                fileInfo.SetAccessControl(fileSecurity);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error on grant permission to all users for file " + path);
            }
        }

        /// <summary>
        /// All of the body runs inside ResultExt.Try, whose Result is what TryDownload receives.
        /// </summary>
        private Result<string> DownloadFile(Uri uri)
        {
            return ResultExt.Try(() =>
            {
                var fileName = Path.GetTempPath();
                // GetTempFileName creates a uniquely named empty file in the temp folder. Joining
                // its name back to the temp path yields that same file, which the download then
                // fills.
                fileName = Path.Combine(fileName, Path.GetFileName(Path.GetTempFileName()));
                if (_downloadManager != null)
                {
                    var downloadResult = _downloadManager.DownloadAndCacheAsync(uri.OriginalString, fileName).GetAwaiter().GetResult();
                    if (downloadResult.IsSuccess)
                    {
                        return fileName;
                    }
                }

                // Reached when no caching service was given or its download failed. The whole body
                // is held in memory before it is written.
                Log.Debug("Caching file " + uri.OriginalString + " has failed. Trying to download the file using regular method.");
                using (var client = WebClientUtils.Create())
                {
                    var fileData = client.DownloadData(uri);

                    File.WriteAllBytes(fileName, fileData);
                    return fileName;
                }

            }, false, "DownloadFile");
        }
    }
}
