/*
 * Supplies one process-wide HttpClient, created on the first GetHttpClient call and reused
 * afterwards, plus factories for new clients that use the system default proxy with the current
 * user's credentials and accept gzip and deflate responses. Lazy in its default mode is
 * thread-safe, so concurrent first calls get the same client.
 */
using System;
using System.Net;
using System.Net.Http;

namespace ZenveVia.Common.Tools
{
	public static class HttpClientHelper
	{
		private static readonly Lazy<HttpClient> HttpClient = new Lazy<HttpClient>(CreateHttpClient);

		public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(100.0);

		public static HttpClient GetHttpClient()
		{
			return HttpClient.Value;
		}

		public static HttpClient CreateHttpClient()
		{
			// SecurityProtocol is a process-wide setting, so this also affects other code in the
			// process; CreateNetCoreHttpClient leaves it unchanged.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			var defaultWebProxy = WebRequest.DefaultWebProxy;
			if (defaultWebProxy != null)
			{
				defaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
			}

			var httpClientHandler = new HttpClientHandler
			{
				Proxy = defaultWebProxy,
				AutomaticDecompression =
					DecompressionMethods.GZip | DecompressionMethods.Deflate,
			};
			var httpClient = new HttpClient(httpClientHandler);
			// This 10-minute client timeout is separate from DefaultTimeout (100 s), which the
			// JSON extensions apply per request.
			httpClient.Timeout = TimeSpan.FromMinutes(10.0);

			return httpClient;
		}

		public static HttpClient CreateNetCoreHttpClient()
		{
			var defaultWebProxy = WebRequest.DefaultWebProxy;
			if (defaultWebProxy != null)
			{
				defaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
			}

			var httpClientHandler = new HttpClientHandler
			{
				Proxy = defaultWebProxy,
				AutomaticDecompression =
					DecompressionMethods.GZip | DecompressionMethods.Deflate,
			};
			var httpClient = new HttpClient(httpClientHandler);
			httpClient.Timeout = TimeSpan.FromMinutes(10.0);

			return httpClient;
		}
	}
}
