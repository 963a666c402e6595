using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using UrlCombineLib;

namespace ZenveVia.Common.Tools
{
	using System.Net.Http.Headers;

	/// <summary>
	///     Provide extensions for <see cref="HttpClient" /> class so you can call
	///     <see cref="GetJsonAsync{T}" /> and <see cref="PostJsonAsync{T}" /> methods.
	/// </summary>
	public static class HttpClientJsonExtensions
	{
		/// <summary>
		///     Send a GET request to the specified URI.
		/// </summary>
		/// <param name="httpClient">
		///     <see cref="HttpClient" />
		/// </param>
		/// <param name="url">the URI the request is sent to.</param>
		/// <param name="query">the query to append to URI.</param>
		/// <param name="timeout">request timeout in TimeSpan.</param>
		/// <param name="cancellationToken">cancellation token.</param>
		/// <param name="ensureSuccessStatusCode">whether or not to ensure the response status code is success.</param>
		/// <typeparam name="T">the response type</typeparam>
		/// <returns>A task that represents the asynchronous operation</returns>
		public static async Task<Response<T>> GetJsonAsync<T>(
			this HttpClient httpClient,
			Uri url,
			object? query = null,
			TimeSpan? timeout = default,
			CancellationToken? cancellationToken = default,
			bool? ensureSuccessStatusCode = default)
		{
			return await MakeJsonRequest<T>(
				httpClient,
				CreateUrlWithParams(url, query),
				HttpMethod.Get,
				default,
				timeout,
				cancellationToken,
				ensureSuccessStatusCode);
		}

		/// <summary>
		///     Send a POST request to the specified URI.
		/// </summary>
		/// <param name="httpClient">
		///     <see cref="HttpClient" />
		/// </param>
		/// <param name="url">the URI the request is sent to.</param>
		/// <param name="payload">the object will be serialize to json.</param>
		/// <param name="timeout">request timeout in TimeSpan.</param>
		/// <param name="cancellationToken">cancellation token.</param>
		/// <param name="ensureSuccessStatusCode">whether or not to ensure the response status code is success.</param>
		/// <typeparam name="T">the response type</typeparam>
		/// <returns>A task that represents the asynchronous operation</returns>
		public static async Task<Response<T>> PostJsonAsync<T>(
			this HttpClient httpClient,
			Uri url,
			object payload,
			TimeSpan? timeout = default,
			CancellationToken? cancellationToken = default,
			bool? ensureSuccessStatusCode = default)
		{
			return await MakeJsonRequest<T>(
				httpClient,
				url,
				HttpMethod.Post,
				CreateJsonStringContent(payload),
				timeout,
				cancellationToken,
				ensureSuccessStatusCode);
		}

		/// <summary>
		///     Send a PUT request to the specified URI.
		/// </summary>
		/// <param name="httpClient">
		///     <see cref="HttpClient" />
		/// </param>
		/// <param name="url">the URI the request is sent to.</param>
		/// <param name="payload">the object will be serialize to json.</param>
		/// <param name="timeout">request timeout in TimeSpan.</param>
		/// <param name="cancellationToken">cancellation token.</param>
		/// <param name="ensureSuccessStatusCode">whether or not to ensure the response status code is success.</param>
		/// <typeparam name="T">the response type</typeparam>
		/// <returns>A task that represents the asynchronous operation</returns>
		public static async Task<Response<T>> PutJsonAsync<T>(
			this HttpClient httpClient,
			string url,
			object payload,
			TimeSpan? timeout = default,
			CancellationToken? cancellationToken = default,
			bool? ensureSuccessStatusCode = default)
		{
			// The string URL becomes a Uri that may be relative. HttpClient accepts a relative Uri
			// only when it has a BaseAddress.
			return await MakeJsonRequest<T>(
				httpClient,
				url,
				HttpMethod.Put,
				CreateJsonStringContent(payload),
				timeout,
				cancellationToken,
				ensureSuccessStatusCode);
		}

		/// <summary>
		///     Serialize the given object to JSON and wrap it to StringContent.
		/// </summary>
		/// <param name="payload">the object will be serialize to json.</param>
		/// <returns>StringContent</returns>
		private static StringContent CreateJsonStringContent(object payload)
		{
			return new StringContent(JsonConvert.SerializeObject(
				payload),
				Encoding.UTF8,
				"application/json");
		}

		/// <summary>
		///     Send the http request with the url in string.
		/// </summary>
		/// <inheritdoc cref="MakeJsonRequest{T}(HttpClient, Uri, HttpMethod, HttpContent, TimeSpan?, CancellationToken?, bool?)" />
		private static async Task<Response<T>> MakeJsonRequest<T>(
			HttpClient httpClient,
			string url,
			HttpMethod httpMethod,
			HttpContent? body = null,
			TimeSpan? timeout = default,
			CancellationToken? cancellationToken = default,
			bool? ensureSuccessStatusCode = default)
		{
			return await MakeJsonRequest<T>(
				httpClient,
				new Uri(url, UriKind.RelativeOrAbsolute),
				httpMethod,
				body,
				timeout,
				cancellationToken,
				ensureSuccessStatusCode);
		}

		/// <summary>
		///     Send the http request with the url in Uri.
		/// </summary>
		/// <param name="httpClient">
		///     <see cref="HttpClient" />
		/// </param>
		/// <param name="url">the URI the request is sent to.</param>
		/// <param name="httpMethod">HttpMethod (GET, POST, PUT etc..)</param>
		/// <param name="body">optional for POST and PUT http request.</param>
		/// <param name="timeout">request timeout in TimeSpan.</param>
		/// <param name="cancellationToken">cancellation token.</param>
		/// <param name="ensureSuccessStatusCode">whether or not to ensure the response status code is success.</param>
		/// <typeparam name="T">the response type</typeparam>
		/// <returns>A task that represents the asynchronous operation</returns>
		private static async Task<Response<T>> MakeJsonRequest<T>(
			HttpClient httpClient,
			Uri url,
			HttpMethod httpMethod,
			HttpContent? body = default,
			TimeSpan? timeout = default,
			CancellationToken? cancellationToken = default,
			bool? ensureSuccessStatusCode = false)
		{
			// The timeout starts counting here, before the request is built. It also covers
			// reading and deserializing the body. It is 100 seconds unless the caller passes one.
			using var timeoutTokenSource = new CancellationTokenSource(timeout ?? HttpClientHelper.DefaultTimeout);
			// Without a caller token this returns timeoutTokenSource itself, so both usings
			// dispose the same object. With a caller token, either token cancels the request.
			using var cancellationTokenSource = CreateLinkedTokenSource(timeoutTokenSource, cancellationToken);
			using var httpRequestMessage = new HttpRequestMessage(httpMethod, url);

			try
			{
				// Only host, port and path are logged, which keeps query parameters out of the
				// logs.
				var urlToLog = url.GetComponents(UriComponents.Host | UriComponents.Path | UriComponents.StrongPort, UriFormat.Unescaped);
				if (body != null)
				{
					httpRequestMessage.Content = body;
				}

				httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

				Log.Debug("Sending {method} request to {url}, with {body}...", httpMethod, urlToLog, body);
				var httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, cancellationTokenSource.Token);
				Log.Debug("Got response from {url}, status {statusCode}", urlToLog, httpResponseMessage.StatusCode);

				// The status is checked only when this is explicitly true. The public methods
				// default it to null, so error bodies are deserialized into T like any other
				// response.
				if (ensureSuccessStatusCode.HasValue && ensureSuccessStatusCode.Value)
				{
					httpResponseMessage.EnsureSuccessStatusCode();
				}

				string content =
					await httpResponseMessage.Content.ReadAsStringAsync();

				// A body that is not valid JSON for T throws here, and that exception is not
				// caught below.
				var result = JsonConvert.DeserializeObject<T>(
					content);

				// The response message is handed back undisposed inside Response<T>, so disposing
				// it is the caller's job.
				return new Response<T>(result, httpResponseMessage);
			}
			catch (OperationCanceledException)
			{
				// Separates the internal timeout from the caller's own cancellation, which is
				// rethrown unchanged. A cancellation caused by HttpClient's own 10-minute timeout
				// also passes through unchanged.
				if (timeoutTokenSource.IsCancellationRequested)
				{
					throw new TimeoutException("Request has been timed out");
				}

				throw;
			}
		}

		/// <summary>
		///     Create a new url with parameters from query object.
		/// </summary>
		/// <param name="url">the URI the request is sent to.</param>
		/// <param name="param">parameters sent to server.</param>
		/// <returns>
		///     URI with strings of query <c>query=param1,param2</c>
		/// </returns>
		private static Uri CreateUrlWithParams(
			Uri url,
			object? param)
		{
			// Every readable public property becomes one parameter: new { page = 2, size = 10 }
			// gives "page=2&size=10". Values are escaped, and a null value leaves an empty value,
			// as in "name=".
			var propertyInfos = param?.GetType().GetProperties().Where(x => x.CanRead).ToList();
			// With no object, or an object with no readable properties, the URL is returned
			// unchanged.
			if (param == null || !propertyInfos.Any())
			{
				return url;
			}

			var queryParams = string.Join("&", propertyInfos.Select(x => string.Format("{0}={1}", x.Name, Uri.EscapeDataString(Convert.ToString(x.GetValue(param))))));

			return url.Combine("?" + queryParams);
		}

		private static CancellationTokenSource CreateLinkedTokenSource(CancellationTokenSource timeoutTokenSource, CancellationToken? cancellationToken)
		{
			return cancellationToken != null ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken.Value, timeoutTokenSource.Token) : timeoutTokenSource;
		}
	}

	/// <summary>
	/// Item1 holds the deserialized content and Item2 the raw response message.
	/// </summary>
	public class Response<T> : Tuple<T, HttpResponseMessage>
	{
		public Response(T content, HttpResponseMessage httpResponseMessage) : base(content, httpResponseMessage)
		{
		}
	}
}
