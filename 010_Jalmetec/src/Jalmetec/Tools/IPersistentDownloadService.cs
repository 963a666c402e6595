/*
 * Contract for asynchronously downloading a URL under a given file name, returning a Result that
 * carries a string on success.
 */
using System.Threading.Tasks;
using Serilog;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Resources;
using ZenveVia.Common.Tools.Services.DownloadService;
using ZenveVia.Common.Tools.Services.FileDownloadService;

namespace Jalmetec.Tools
{
    public interface IPersistentDownloadService
    {
        Task<Result<string>> DownloadPersistentFile(string url, string fileName);
    }
}
