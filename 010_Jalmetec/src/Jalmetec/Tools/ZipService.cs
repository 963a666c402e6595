/*
 * Wraps SharpZipLib so archive extraction and integrity checks report through Result instead of
 * throwing. Each method runs inside Result.Try with a labelled handler from ResultExt.LogError, so
 * exceptions become failed results.
 */
using CSharpFunctionalExtensions;
using ICSharpCode.SharpZipLib.Zip;
using ZenveVia.Common.Tools;
using Serilog;

namespace Jalmetec.Tools
{
    public class ZipService : IArchiveService
    {

        public Result ExtractArchive(string archivePath, string destinationPath)
        {
            return Result.Try(() =>
                                {
                                    var extractor = new FastZip();
                                    extractor.ExtractZip(archivePath, destinationPath, null);
                                }
                            , ResultExt.LogError("UnZip"));

        }

        public Result<bool> TestArchive(string archivePath)
        {
            return Result.Try(() =>
                                {
                                    try
                                    {
                                        using var zipFile = new ZipFile(archivePath);
                                        // Passing true checks entry data as well as headers.
                                        return zipFile.TestArchive(true);
                                    }
                                    catch (ZipException)
                                    {
                                        // An unreadable archive gives a successful false, while
                                        // any other exception reaches Result.Try and becomes a
                                        // failure.
                                        return false;
                                    }
                                }
                            , ResultExt.LogError("Testing Zip"));
        }
    }
}
