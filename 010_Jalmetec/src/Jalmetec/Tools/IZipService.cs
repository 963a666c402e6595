/*
 * Contract for extracting an archive into a folder, reported as a Result.
 */
using CSharpFunctionalExtensions;

namespace Jalmetec.Tools
{
    public interface IZipService
    {
        Result Unzip(string archivePath, string destinationPath);
    }
}
