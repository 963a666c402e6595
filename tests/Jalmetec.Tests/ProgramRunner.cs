using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Jalmetec.Tests
{
    /// <summary>
    /// Starts one of the built programs beside the tests under Mono and waits for it.
    /// </summary>
    public static class ProgramRunner
    {
        public static string PathOf(string fileName) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A device created on the server stand-in at port, waiting for it to come up; its uuid.
        /// </summary>
        public static string CreateDevice(int port, string apiKey)
        {
            using (var web = new WebClient())
            {
                for (var i = 0; ; i++)
                {
                    try
                    {
                        var answer = web.UploadString($"http://127.0.0.1:{port}/device_api/device",
                            new JObject { ["shop_api_key"] = apiKey, ["device"] = new JObject() }.ToString());
                        return (string)JObject.Parse(answer)["uuid"];
                    }
                    catch (WebException) when (i < 60)
                    {
                        Thread.Sleep(500);
                    }
                }
            }
        }

        public static (int ExitCode, string Output) Run(string exe, string arguments, int timeoutMs = 120000)
        {
            var info = new ProcessStartInfo("mono", $"\"{PathOf(exe)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                    throw new TimeoutException($"{exe} {arguments} did not end");
                }
                return (process.ExitCode, output.Result + error.Result);
            }
        }
    }
}
