using System.Security.Authentication;
using Jalmetec.App;
using WebSocketSharp;
using Jalmetec.Contracts.Models;
using System.ServiceModel;
using System.Runtime.CompilerServices;
using Serilog;
using Phoenix;
using ZenveVia.Common.Tools;
using CSharpFunctionalExtensions;
using Jalmetec.Tools;
using System.Net.Http;

namespace Jalmetec.App
{
    public class WebsocketSharpFactory : IWebsocketFactory
    {
        public IWebsocket Build(Phoenix.WebsocketConfiguration config)
        {
            var ws = new WebSocketSharp.WebSocket(config.uri.AbsoluteUri);
            // Only TLS 1.2 is enabled, so a server that does not accept TLS 1.2 fails the
            // handshake. A ws:// socket has no TLS to set, and WebSocketSharp throws if asked.
            if (config.uri.Scheme == "wss")
            {
                ws.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            }

            return new WebsocketSharpAdapter(ws, config);
        }
    }
}
