using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public interface IAppPathService
    {
        Result<string> GetBinPath();
    }
}
