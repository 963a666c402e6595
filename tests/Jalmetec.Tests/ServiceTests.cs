using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services;
using Jalmetec.Service.Utils;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using Jalmetec.App.ServiceCommunication;

namespace Jalmetec.Tests
{
    /// <summary>
    /// The service as the README starts it: mono-service on the runner, laid out beside
    /// app-&lt;version&gt;/Jalmetec.Service.exe, with the server stand-in as a process.
    /// </summary>
    [Collection("UserRequestEndpoint")]
    public class ServiceTests
    {
        private const string ApiKey = "service-tests-key";

        private static readonly string ProductKey =
            (Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\ZenveVia\" : @"SOFTWARE\ZenveVia\") + @"Jalmetec\";

        static ServiceTests()
        {
            // As the tray's Program.Main: Mono's WCF finds the contract in the contracts' assembly.
            AppDomain.CurrentDomain.TypeResolve += (s, e) => typeof(IUserRequestService).Assembly;
        }

        /// <summary>
        /// The tray app's own client.
        /// </summary>
        private sealed class UserRequestClient : UserRequestReliableService
        {
            public T Call<T>(Func<IUserRequestService, T> call) => call(this);
        }

        [Fact]
        public void TheTrayReadsTheStoredDeviceAndShopAndItsMessageReachesTheServer()
        {
            var port = ProgramRunner.FreePort();
            var standIn = Start("mono", $"\"{ProgramRunner.PathOf("ServerStandIn.exe")}\" {port} {ApiKey}");
            var folder = LayOut($"http://127.0.0.1:{port}");
            Process service = null;
            try
            {
                var uuid = ProgramRunner.CreateDevice(port, ApiKey);
                var registry = new BrinefenRegistryService();
                registry.SetUuid(uuid);
                registry.SetProductValue("OwnerName", "Ann Example");
                StorageService.SaveShop(new Shop { Name = "Example Shop", BrandingColor = 5 });

                service = StartService(folder);
                using (var client = new UserRequestClient())
                {
                    var device = WaitForService(client);
                    Assert.Equal(uuid, device.Uuid);
                    Assert.Equal("Ann Example", device.CustomerName);
                    var shop = client.Call(s => s.Shop);
                    Assert.Equal("Example Shop", shop.Name);
                    Assert.Equal(5, shop.BrandingColor);

                    var sent = client.Call(s => (s.SendMessage("The printer is on fire", 7, out var requestId), requestId));
                    Assert.True(sent.Item1);
                    Assert.True(sent.Item2 > 0);
                }

                var message = Assert.Single(Received(port), r => (string)r["path"] == "/device_api/message");
                var body = JObject.Parse((string)message["body"]);
                Assert.Equal(uuid, (string)body["device_uuid"]);
                Assert.Equal("The printer is on fire", (string)body["text"]);
                Assert.Equal(7, (int)body["trigger_id"]);

                // The runner calls OnStop on SIGTERM, which closes the endpoint.
                Stop(service);
                Assert.Throws<EndpointNotFoundException>(() =>
                {
                    using (var client = new UserRequestClient()) client.Call(s => s.Shop);
                });
            }
            finally
            {
                Stop(service);
                standIn.Kill();
                using (var key = Registry.LocalMachine.OpenSubKey(ProductKey, true))
                {
                    foreach (var name in new[] { "UUID", "OwnerName", "shop", "shop_name" }) key?.DeleteValue(name, false);
                    key?.Flush();
                }
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AMessageToAnUnreachableServerFailsAndTheServiceStaysUp()
        {
            var folder = LayOut($"http://127.0.0.1:{ProgramRunner.FreePort()}");
            var service = StartService(folder);
            try
            {
                using (var client = new UserRequestClient())
                {
                    WaitForService(client);

                    var sent = client.Call(s => (s.SendMessage("hello", 1, out var requestId), requestId));

                    Assert.False(sent.Item1);
                    Assert.Equal(0, sent.Item2);
                    Assert.NotNull(client.Call(s => s.Shop));
                }
            }
            finally
            {
                Stop(service);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AOneShotTimerReArmedFromItsCallbackFiresAgain()
        {
            var time = new FakeTime();
            var fired = 0;
            ITimer timer = null;
            timer = time.CreateTimer(() =>
            {
                if (++fired == 1) timer.Change(TimeSpan.FromSeconds(1), Timeout.InfiniteTimeSpan);
            }, TimeSpan.FromSeconds(1), Timeout.InfiniteTimeSpan);

            time.Advance(TimeSpan.FromSeconds(1), 3);

            Assert.Equal(2, fired);
        }

        /// <summary>
        /// folder/Jalmetec.Service.Runner.exe, folder/app-1.0.0/ with the service and its
        /// libraries, and folder/config.json (the runner's base folder is where it is read).
        /// </summary>
        private static string LayOut(string serverUrl)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var app = Directory.CreateDirectory(Path.Combine(folder, "app-1.0.0")).FullName;
            foreach (var file in Directory.GetFiles(ProgramRunner.PathOf(""), "*.dll"))
            {
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            }
            foreach (var file in new[] { "Jalmetec.Service.exe", "Jalmetec.Service.exe.config" })
            {
                File.Copy(ProgramRunner.PathOf(file), Path.Combine(app, file));
            }
            foreach (var file in new[] { "Jalmetec.Service.Runner.exe", "Jalmetec.Service.Runner.exe.config" })
            {
                File.Copy(ProgramRunner.PathOf(file), Path.Combine(folder, file));
            }
            File.WriteAllText(Path.Combine(folder, "config.json"), new JObject { ["JalmetecUrl"] = serverUrl }.ToString());
            return folder;
        }

        private static Process StartService(string folder) =>
            Start("mono-service", $"--no-daemon -l:\"{Path.Combine(folder, "service.lock")}\" -d:\"{folder}\" \"{Path.Combine(folder, "Jalmetec.Service.Runner.exe")}\"");

        private static Process Start(string fileName, string arguments) =>
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });

        private static void Stop(Process service)
        {
            if (service == null || service.HasExited) return;
            Process.Start("kill", $"-TERM {service.Id}").WaitForExit();
            if (!service.WaitForExit(30000)) service.Kill();
        }

        private static Device WaitForService(UserRequestClient client)
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    return client.Call(s => s.Device);
                }
                catch (CommunicationException) when (i < 60)
                {
                    Thread.Sleep(500);
                }
            }
        }

        private static JArray Received(int port)
        {
            using (var web = new WebClient())
            {
                return JArray.Parse(web.DownloadString($"http://127.0.0.1:{port}/_received"));
            }
        }

    }
}
