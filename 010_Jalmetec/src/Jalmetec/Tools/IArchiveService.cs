/*
 * Contract for extracting an archive into a folder and testing an archive, with outcomes reported
 * as Result values.
 */
using ICSharpCode.SharpZipLib.Zip;
using Serilog;
using CSharpFunctionalExtensions;

namespace Jalmetec.Tools
{
    public interface IArchiveService
    {
        Result ExtractArchive(string archivePath, string destinationPath);
        Result<bool> TestArchive(string archivePath);
    }
}
