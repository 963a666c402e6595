using System.Net;
using System.Net.Http;
using Flurl.Http.Configuration;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Flurl's client factory with the proxy setup of HttpClientHelper: the system proxy,
    /// authenticating as the current Windows account.
    /// </summary>
    public class BrinefenHttpClientFactory : DefaultHttpClientFactory
    {
        public override HttpMessageHandler CreateMessageHandler()
        {
            var handler = base.CreateMessageHandler();
            var defaultWebProxy = WebRequest.DefaultWebProxy;
            if (handler is HttpClientHandler httpClientHandler && defaultWebProxy != null)
            {
                defaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                httpClientHandler.Proxy = defaultWebProxy;
            }

            return handler;
        }
    }
}
