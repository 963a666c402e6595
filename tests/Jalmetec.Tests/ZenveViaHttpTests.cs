using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZenveVia.Common.Tools;
using Xunit;

namespace Jalmetec.Tests
{
    public class ZenveViaHttpTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Uri _baseUri;

        public class Reply
        {
            public string Message { get; set; }
        }

        public ZenveViaHttpTests()
        {
            _baseUri = new Uri($"http://127.0.0.1:{ProgramRunner.FreePort()}/");
            _listener.Prefixes.Add(_baseUri.ToString());
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// Answers one request with status and body, after delay, and hands back what was asked.
        /// </summary>
        private async Task<(string Url, string Accept)> AnswerOnce(int status, string body, int delayMs = 0)
        {
            var context = await _listener.GetContextAsync();
            await Task.Delay(delayMs);
            try
            {
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client has given up
            }

            return (context.Request.Url.PathAndQuery, context.Request.Headers["Accept"]);
        }

        [Fact]
        public async Task GetSendsTheQueryAndReadsTheJsonReply()
        {
            var server = AnswerOnce(200, "{\"message\":\"hi\"}");

            var (reply, response) = await HttpClientHelper.GetHttpClient()
                .GetJsonAsync<Reply>(new Uri(_baseUri, "device_api/auth"), new { api_key = "k1+k2&x=#", page = 2 });

            Assert.Equal("hi", reply.Message);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var request = await server;
            Assert.Equal("/device_api/auth?api_key=k1%2Bk2%26x%3D%23&page=2", request.Url);
            Assert.Equal("application/json", request.Accept);
        }

        [Fact]
        public async Task ARefusalIsReturnedWithItsStatusNotThrown()
        {
            var server = AnswerOnce(400, "{\"message\":\"unknown key\"}");

            var (reply, response) = await HttpClientHelper.GetHttpClient()
                .GetJsonAsync<Reply>(new Uri(_baseUri, "device_api/auth"));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("unknown key", reply.Message);
            await server;
        }

        [Fact]
        public async Task ASlowAnswerEndsInATimeout()
        {
            var server = AnswerOnce(200, "{}", delayMs: 1000);

            await Assert.ThrowsAsync<TimeoutException>(() => HttpClientHelper.GetHttpClient()
                .GetJsonAsync<Reply>(_baseUri, timeout: TimeSpan.FromMilliseconds(300)));
            await server;
        }
    }
}
