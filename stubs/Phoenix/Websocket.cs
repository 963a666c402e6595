// Stand-in for the Phoenix channels client library (not served here): the websocket seam. The socket asks a factory
// for a websocket built from a configuration (address and callbacks); WebsocketSharpAdapter is that websocket over
// the WebSocketSharp-netstandard package.
using System;
using WebSocketSharp;

namespace Phoenix
{
    public interface IWebsocket
    {
        void Connect();

        void Send(string message);

        void Close();
    }

    public interface IWebsocketFactory
    {
        IWebsocket Build(WebsocketConfiguration config);
    }

    public sealed class WebsocketConfiguration
    {
        public Uri uri;
        public Action<IWebsocket> onOpenCallback;
        public Action<IWebsocket, string> onMessageCallback;
        public Action<IWebsocket, ushort, string> onCloseCallback;
    }

    public sealed class WebsocketSharpAdapter : IWebsocket
    {
        private readonly WebSocket ws;

        public WebsocketSharpAdapter(WebSocket ws, WebsocketConfiguration config)
        {
            this.ws = ws;
            ws.OnOpen += (sender, e) => config.onOpenCallback?.Invoke(this);
            ws.OnMessage += (sender, e) =>
            {
                if (e.IsText)
                {
                    config.onMessageCallback?.Invoke(this, e.Data);
                }
            };
            ws.OnClose += (sender, e) => config.onCloseCallback?.Invoke(this, e.Code, e.Reason);
        }

        public void Connect() => ws.ConnectAsync();

        public void Send(string message) => ws.Send(message);

        public void Close() => ws.CloseAsync();
    }
}
