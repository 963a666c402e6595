using System;
using System.Threading.Tasks;
using Brinefen.Common.Http;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public interface IBrinefenHttpClient
    {
        Task<Result<string, Exception>> GetString(string uri);
        Task<Result<string, Exception>> GetString(Uri uri);
        Task<Result<byte[], Exception>> GetFile(Uri uri, string hash);
        IBrinefenHttpRequest Request(string uri);
        IBrinefenHttpRequest Request(Uri uri);

        /// <summary>
        /// Asks for the file only if it differs from eTag (null asks unconditionally). When it is
        /// sent, it is saved to localPath and the response holds its new ETag and localPath;
        /// otherwise the response is NotModified and localPath is left as it is.
        /// </summary>
        Task<Result<ETaggedResponse<string>>> DownloadFileWithETagAsync(string url, string localPath, string eTag);
    }

    public interface IBrinefenHttpRequest
    {
        IBrinefenHttpRequest WithUserAgent(string value);
        IBrinefenHttpRequest WithHeader(string name, string value);
        IBrinefenHttpRequest WithHash(string hash);
        Task<Result<string, Exception>> GetString();
        Task<Result<byte[], Exception>> GetBytes();
    }
}
