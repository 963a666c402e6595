/*
 * Sends HTTP GET requests through the shared client from HttpClientHelper and reports outcomes as
 * Result values instead of throwing. The string and file helpers build a fresh request object
 * through Request, which collects headers and an optional expected hash, then sends the GET and
 * turns exceptions (network errors, non-success status) into logged failures; a hash mismatch also
 * becomes a failure. DownloadFileWithETagAsync is a separate conditional-download path: it sends a
 * cached ETag as If-None-Match, returns a not-modified marker on 304, and otherwise writes the
 * body to disk and returns the new ETag with the path. Request objects share nothing except the
 * HTTP client.
 */
using Brinefen.Common.Http;
using CSharpFunctionalExtensions;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// A simplified non-static version of a HttpClient which was built with the intent on making it easier to debug and less verbose to get files.
    /// </summary>
    public class BrinefenHttpClient : IBrinefenHttpClient
    {
        public Task<Result<string, Exception>> GetString(string uri)
        {
            return Request(uri).GetString();
        }

        public Task<Result<string, Exception>> GetString(Uri uri)
        {
            return Request(uri).GetString();
        }

        /// <summary>
        /// The hash is a hex string, and HashUtils.VerifyHash picks the algorithm from its length,
        /// e.g. 64 hex chars = 32 bytes = SHA256. A null or empty hash skips verification.
        /// </summary>
        public Task<Result<byte[], Exception>> GetFile(Uri uri, string hash)
        {
            return Request(uri).WithHash(hash).GetBytes();
        }

        public IBrinefenHttpRequest Request(string uri)
        {
            // new Uri throws on a malformed or relative string before any Result exists, so that
            // exception reaches the caller of GetString(string) instead of becoming a failure.
            return Request(new Uri(uri));
        }

        public IBrinefenHttpRequest Request(Uri uri)
        {
            return new BrinefenHttpRequest(uri);
        }

        public async Task<Result<ETaggedResponse<string>>> DownloadFileWithETagAsync(string url, string localPath, string eTag)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                // A null or empty ETag sends an unconditional GET, so a first download always
                // fetches the body.
                if (!string.IsNullOrEmpty(eTag))
                {
                    // TryAddWithoutValidation sends the stored ETag as-is, quotes included,
                    // without the header parser rejecting it.
                    request.Headers.TryAddWithoutValidation("If-None-Match", eTag);
                }

                using var response = await HttpClientHelper.GetHttpClient().SendAsync(request);
                // 304 must be checked before EnsureSuccessStatusCode, which throws for any status
                // outside 2xx.
                if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    return Result.Success(ETaggedResponse<string>.NotModified);
                }

                response.EnsureSuccessStatusCode();
                // This line is reached only after a success status, so a failed request never
                // calls the file write.
                FileUtils.WriteAllBytes(localPath, await response.Content.ReadAsByteArrayAsync());

                // The ETag is null when the server sends none; Tag keeps its surrounding quotes.
                return Result.Success(ETaggedResponse.New(response.Headers.ETag?.Tag, localPath));
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error while doing {method} to {url}", nameof(DownloadFileWithETagAsync), url);
                // Unlike the other methods, this failure carries only the exception message, not
                // the exception.
                return Result.Failure<ETaggedResponse<string>>(ex.Message);
            }
        }

        /// <summary>
        /// Builder for one GET: the With* methods change this instance and return it, so calls
        /// chain, and the headers and hash apply to every later GetString or GetBytes on it.
        /// </summary>
        private class BrinefenHttpRequest : IBrinefenHttpRequest
        {
            private readonly Uri _uri;
            /// <summary>
            /// Each header name maps to a list, so repeated WithHeader calls with the same name add
            /// values rather than replace; two Accept calls send both.
            /// </summary>
            private readonly Dictionary<string, List<string>> _headers = new();
            private string _hash;

            public BrinefenHttpRequest(Uri uri)
            {
                _uri = uri;
            }

            public IBrinefenHttpRequest WithUserAgent(string value)
            {
                return WithHeader("User-Agent", value);
            }

            public IBrinefenHttpRequest WithHeader(string name, string value)
            {
                if (!_headers.TryGetValue(name, out var values))
                {
                    _headers.Add(name, values = new List<string>());
                }

                values.Add(value);
                return this;
            }

            public IBrinefenHttpRequest WithHash(string hash)
            {
                _hash = hash;
                return this;
            }

            public async Task<Result<string, Exception>> GetString()
            {
                try
                {
                    using var request = new HttpRequestMessage(HttpMethod.Get, _uri);

                    foreach (var header in _headers)
                    {
                        // Headers.Add validates names, so a content header such as Content-Type
                        // throws here and is returned as a failure by the catch.
                        request.Headers.Add(header.Key, header.Value);
                    }

                    using var response = await HttpClientHelper.GetHttpClient().SendAsync(request);
                    // A non-2xx status throws HttpRequestException, which the catch logs and
                    // returns as a failure.
                    response.EnsureSuccessStatusCode();

                    return Result.Success<string, Exception>(await response.Content.ReadAsStringAsync());
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Error while doing {method} to {url}", nameof(GetString), _uri);
                    return Result.Failure<string, Exception>(ex);
                }
            }

            public async Task<Result<byte[], Exception>> GetBytes()
            {
                try
                {
                    using var request = new HttpRequestMessage(HttpMethod.Get, _uri);

                    foreach (var header in _headers)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }

                    using var response = await HttpClientHelper.GetHttpClient().SendAsync(request);
                    response.EnsureSuccessStatusCode();

                    byte[] bytes = await response.Content.ReadAsByteArrayAsync();

                    // A hash string that is not valid hex, or whose length matches no supported
                    // algorithm, makes VerifyHash false, so the download fails.
                    if (!string.IsNullOrEmpty(_hash) && !HashUtils.VerifyHash(bytes, _hash))
                    {
                        return Result.Failure<byte[], Exception>(new Exception($"Hash of downloaded file {_uri} doesn't match the expected one {_hash}"));
                    }

                    return Result.Success<byte[], Exception>(bytes);
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Error while doing {method} to {url}", nameof(GetFile), _uri);
                    return Result.Failure<byte[], Exception>(ex);
                }
            }
        }
    }
}
