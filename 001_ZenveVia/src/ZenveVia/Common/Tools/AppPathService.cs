/*
 * Resolves the "bin" folder under the program-data path, turning any thrown exception into a
 * failed Result through the ResultExt handler.
 */
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public class AppPathService : IAppPathService
    {
        public Result<string> GetBinPath()
        {
            return Result.Try(
                () => PathUtils.ToProgramDataPath("bin"), 
                ResultExt.LogWarning(nameof(AppPathService) + "." + nameof(GetBinPath)));
        }
    }
}
