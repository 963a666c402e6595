using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Jalmetec.App;
using Jalmetec.App.ViewModels;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalmetec.Tests
{
    /// <summary>
    /// The tray's chat channel against the server stand-in started as a process, and the request
    /// form's view model. WPF is absent under Mono, so the windows themselves are not run.
    /// </summary>
    public class ChatAndFormsTests : IDisposable
    {
        private const string ApiKey = "chat-tests-key";
        private readonly int _port = ProgramRunner.FreePort();
        private readonly int _chatPort = ProgramRunner.FreePort();
        private readonly Process _server;
        private readonly string _uuid;

        public ChatAndFormsTests()
        {
            _server = Process.Start(new ProcessStartInfo("mono",
                $"\"{ProgramRunner.PathOf("ServerStandIn.exe")}\" {_port} {ApiKey} --chat-port {_chatPort}") { UseShellExecute = false });
            _uuid = ProgramRunner.CreateDevice(_port, ApiKey);
        }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
        }

        [Fact]
        public async Task TheChatJoinsAndItsMessageComesBackFromTheOtherSide()
        {
            var channel = Channel(Guid.NewGuid().ToString());
            var history = Next<IEnumerable<ChatMessage>>(h => channel.MessagesReceived += (s, e) => h(e.Content));
            var received = Next<ChatMessage>(h => channel.MessageReceived += (s, e) => h(e.Content));

            Assert.Null(await channel.ConnectToSocket());
            Assert.Empty(await history);
            channel.SendMessage("The printer is on fire");

            var answer = await received;
            Assert.Equal("The printer is on fire", answer.Content);
            Assert.Null(answer.AssetId);
            channel.DisconnectFromSocket();
        }

        [Fact]
        public async Task TheOtherSideTypes()
        {
            var channel = Channel(Guid.NewGuid().ToString());
            var history = Next<IEnumerable<ChatMessage>>(h => channel.MessagesReceived += (s, e) => h(e.Content));
            var typing = Next<ChatTypingNotice>(h => channel.TypingNoticeReceived += (s, e) => h(e.Content));
            await channel.ConnectToSocket();
            await history;

            channel.SendTyping(true);

            var notice = await typing;
            Assert.True(notice.Typing);
            Assert.Equal(ClientType.User, notice.Client);
            channel.DisconnectFromSocket();
        }

        [Fact]
        public async Task AJoinFetchesTheInteractionsHistory()
        {
            var first = Channel(_uuid);
            var firstHistory = Next<IEnumerable<ChatMessage>>(h => first.MessagesReceived += (s, e) => h(e.Content));
            var received = Next<ChatMessage>(h => first.MessageReceived += (s, e) => h(e.Content));
            await first.ConnectToSocket();
            await firstHistory;
            first.SendMessage("Hello");
            await received;
            first.DisconnectFromSocket();

            var second = Channel(_uuid);
            var history = Next<IEnumerable<ChatMessage>>(h => second.MessagesReceived += (s, e) => h(e.Content));
            await second.ConnectToSocket();

            var messages = (await history).ToList();
            Assert.Equal(2, messages.Count);
            Assert.All(messages, m => Assert.Equal("Hello", m.Content));
            Assert.Single(messages, m => m.AssetId != null);
            second.DisconnectFromSocket();
        }

        [Fact]
        public void TheRequestFormRefusesAnEmptyRequiredField()
        {
            var policy = JsonConvert.DeserializeObject<ContactFormPolicy>("{\"require_name\": true}");
            var form = new BrinefenRequestFormViewModel((IUserRequestService)new UserRequestServiceFake().GetTransparentProxy(),
                new Jalmetec.Tools.FilesService(), policy, () => { });
            form.Subject = "Printer";
            form.Description = "It is on fire";

            Assert.False(form.Validate());

            form.ContactName = "Ann Example";
            Assert.True(form.Validate());
        }

        private ChatChannel Channel(string uuid) =>
            new ChatChannel($"ws://127.0.0.1:{_chatPort}/socket", $"http://127.0.0.1:{_port}", uuid, new WebsocketSharpFactory());

        /// <summary>
        /// The first value that the handler wired by subscribe is given, within 20 seconds.
        /// </summary>
        private static Task<T> Next<T>(Action<Action<T>> subscribe)
        {
            var next = new TaskCompletionSource<T>();
            subscribe(value => next.TrySetResult(value));
            var timeout = new CancellationTokenSource(20000);
            timeout.Token.Register(() => next.TrySetException(new TimeoutException()));
            return next.Task;
        }

        /// <summary>
        /// The tray's service as the form reads it: a device with no stored contact.
        /// </summary>
        private sealed class UserRequestServiceFake : RealProxy
        {
            public UserRequestServiceFake() : base(typeof(IUserRequestService))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(call.MethodName == "get_Device" ? new Device() : null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
