using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmetec.App;
using Jalmetec.App.ServiceCommunication;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.ClientCommunication;
using Jalmetec.Service.Services;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenveVia.Common.Tools;

namespace Jalmetec.Tests
{
    /// <summary>
    /// The tray's tests use the service's port and the product's registry values, and change the
    /// product name of this process: they run alone.
    /// </summary>
    [CollectionDefinition("Tray", DisableParallelization = true)]
    public class TrayCollection
    {
    }

    /// <summary>
    /// The stand-in server and the service (mono-service on its runner, as the README starts it)
    /// with a stored device, shop and remote application. The tray's code runs in this process.
    /// </summary>
    public sealed class TrayFixture : IDisposable
    {
        public const string ApiKey = "tray-tests-key";
        private static readonly string[] Values = { "UUID", "OwnerName", "OwnerContact", "OwnerPhone", "language", "shop", "shop_name", "remote_apps" };
        public readonly int Port = ProgramRunner.FreePort();
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        public readonly string Uuid;
        private readonly IDisposable _name = Tray.AsTheTrayApp();
        private readonly Process _standIn, _service;

        public TrayFixture()
        {
            _standIn = Tray.Start("mono", $"\"{ProgramRunner.PathOf("ServerStandIn.exe")}\" {Port} {ApiKey}");
            Uuid = ProgramRunner.CreateDevice(Port, ApiKey);
            var registry = new BrinefenRegistryServiceNew();
            registry.SetUuid(Uuid);
            registry.SetProductValue("OwnerName", "Ann Example");
            registry.SetProductValue("OwnerContact", "ann@example.com");
            registry.SetProductValue("OwnerPhone", "555-0101");
            registry.SetProductValue("language", "en");
            registry.SetRemoteApps(new[] { new RemoteApplication { Title = "Tray test app", Application = "http://127.0.0.1/apps/tray-test.sh", Type = "file" } });
            StorageService.SaveShop(new Shop { Name = "Tray Shop", BrandingColor = 4 });

            var app = Directory.CreateDirectory(Path.Combine(Folder, "app-1.0.0")).FullName;
            Copy(app, "*.dll", "Jalmetec.Service.exe", "Jalmetec.Service.exe.config");
            Copy(Folder, "Jalmetec.Service.Runner.exe", "Jalmetec.Service.Runner.exe.config");
            File.WriteAllText(Path.Combine(Folder, "config.json"), new JObject { ["JalmetecUrl"] = $"http://127.0.0.1:{Port}" }.ToString());
            _service = Tray.Start("mono-service", $"--no-daemon -l:\"{Folder}/service.lock\" -d:\"{Folder}\" \"{Folder}/Jalmetec.Service.Runner.exe\"");
            Tray.WaitFor(() => StaticResolver.UserRequestService.Device.Uuid == Uuid);
        }

        public static void Copy(string folder, params string[] patterns)
        {
            foreach (var file in patterns.SelectMany(pattern => Directory.GetFiles(ProgramRunner.PathOf(""), pattern)))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
        }

        public JArray Received()
        {
            using (var web = new WebClient())
            {
                return JArray.Parse(web.DownloadString($"http://127.0.0.1:{Port}/_received"));
            }
        }

        public void Dispose()
        {
            Process.Start("kill", $"-TERM {_service.Id}").WaitForExit();
            if (!_service.WaitForExit(30000)) _service.Kill();
            _standIn.Kill();
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryHandlerKey, true))
            {
                foreach (var name in Values) key?.DeleteValue(name, false);
                key?.Flush();
            }
            Directory.Delete(Folder, true);
            _name.Dispose();
        }

        private static string RegistryHandlerKey =>
            (Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\ZenveVia\" : @"SOFTWARE\ZenveVia\") + @"Jalmetec\";
    }

    [Collection("Tray")]
    public class TrayAppTests : IClassFixture<TrayFixture>
    {
        private readonly TrayFixture _fixture;

        public TrayAppTests(TrayFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void StartedWithTheServiceUpTheTrayRunsAsTheStoredDeviceOfTheStoredShop()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_fixture.Folder, "tray")).FullName;
            TrayFixture.Copy(folder, "*.dll", "Jalmetec.App.Runner.exe", "Jalmetec.App.Runner.exe.config");
            File.WriteAllText(Path.Combine(folder, "config.json"), new JObject { ["CloudLogsUrl"] = $"http://127.0.0.1:{_fixture.Port}/logs" }.ToString());
            var tray = Process.Start(new ProcessStartInfo("mono", "Jalmetec.App.Runner.exe") { WorkingDirectory = folder, UseShellExecute = false });
            try
            {
                // Remote logging starts once the tray has the device; the start is logged there too.
                string started = null;
                Tray.WaitFor(() => (started = _fixture.Received().Select(r => (string)r["body"])
                    .FirstOrDefault(body => body.Contains("is started"))) != null);
                Assert.Contains(_fixture.Uuid, started);
                Assert.Contains("Ann Example", started);
                Assert.Contains("Tray Shop", started);
                Assert.False(tray.HasExited);
            }
            finally
            {
                tray.Kill();
            }
        }

        [Fact]
        public void TheRequestServiceItemAndTheLeftClickOpenTheRequestForm()
        {
            using (var tray = NewTray())
            {
                Assert.Equal("Tray Shop Request Service", Tray.Field<NotifyIcon>(tray, "notifyIcon").Text);
                var item = Tray.Field<ContextMenu>(tray, "contextMenu1").MenuItems[0];

                Assert.Equal(new[] { "frmRequestService" }, Tray.ClosingForms(item.PerformClick));
                Assert.Equal(new[] { "frmRequestService" }, Tray.ClosingForms(() =>
                    Tray.Call(tray, "notifyIcon_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0))));
            }
        }

        [Fact]
        public void ARequestSentFromTheFormReachesTheServer()
        {
            var device = StaticResolver.UserRequestService.Device;
            var form = new frmRequestService(StaticResolver.UserRequestService.Shop, device);
            Tray.Field<Control>(form, "txtMessage").Text = "The screen stays blank";

            var shown = Tray.ClosingForms(() => Tray.Call(form, "btnRequestCall_Click", null, EventArgs.Empty));

            Assert.Single(shown);
            var received = _fixture.Received();
            var message = JObject.Parse((string)received.Single(r => (string)r["path"] == "/device_api/message")["body"]);
            Assert.Equal("The screen stays blank", (string)message["text"]);
            Assert.Equal(_fixture.Uuid, (string)message["device_uuid"]);
            var contact = JObject.Parse((string)received.Single(r => (string)r["path"] == "/device_api/device/contact")["body"]);
            Assert.Equal("Ann Example", (string)contact["name"]);
        }

        [Fact]
        public void AnEmptyContactFieldIsRefusedByTheForm()
        {
            var form = new frmRequestService(StaticResolver.UserRequestService.Shop, StaticResolver.UserRequestService.Device);
            Tray.Field<Control>(form, "txtMessage").Text = "Nobody reads this";
            Tray.Field<Control>(form, "txtClientEmail").Text = "";

            var shown = Tray.ClosingForms(() => Tray.Call(form, "btnRequestCall_Click", null, EventArgs.Empty));

            Assert.Single(shown);
            Assert.DoesNotContain(_fixture.Received(), r => ((string)r["body"]).Contains("Nobody reads this"));
        }

        [Fact]
        public void TheDemoSwitchShowsTheTriggerAlert()
        {
            string message = null;
            var shown = Tray.ClosingForms(() => Program.Main(new[] { "-d" }),
                form => message = Tray.Field<Control>(form, "lblTriggerMsg").Text);

            Assert.Equal(new[] { "frmTrigger" }, shown);
            Assert.Equal(new System.Resources.ResourceManager("Jalmetec.App.WinFormStrings", typeof(Program).Assembly).GetString("TriggerDemoAlert"), message);
        }

        [Fact]
        public void AServiceWithADeviceNotYetRegisteredIsAskedAgainOnceASecond()
        {
            var asked = new List<DateTime>();
            var field = typeof(StaticResolver).GetField("_userRequestService", BindingFlags.Static | BindingFlags.NonPublic);
            var service = field.GetValue(null);
            field.SetValue(null, new UnregisteredDeviceService(asked).GetTransparentProxy());
            try
            {
                Tray.ClosingForms(() => Program.Main(new[] { "-d" }));
            }
            finally
            {
                field.SetValue(null, service);
            }

            Assert.True(asked[2] - asked[0] >= TimeSpan.FromSeconds(1.5), $"asked again after {asked[2] - asked[0]}");
        }

        [Fact]
        public void ARemoteApplicationItemRunsTheApplication()
        {
            var script = ProgramRunner.PathOf("tray-test.sh");
            var marker = Path.Combine(_fixture.Folder, "ran");
            File.WriteAllText(script, $"#!/bin/sh\ntouch \"{marker}\"\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            try
            {
                using (var tray = NewTray())
                {
                    Tray.Field<ContextMenu>(tray, "contextMenu1").MenuItems.Cast<MenuItem>().Single(i => i.Text == "Tray test app").PerformClick();

                    Tray.WaitFor(() => File.Exists(marker));
                }
            }
            finally
            {
                File.Delete(script);
            }
        }

        [Fact]
        public void TheCrashAnalysisFailsWhereThereIsNoEventLogAndStoresNoDate()
        {
            var before = StaticResolver.UserRequestService.GetLastAppCrashAnalysis();

            // As Program.Main runs it: in the background, where its failure ends only the analysis.
            var analysis = Task.Run(() => StaticResolver.CrashAnalyzerService.LogCrashes());

            Assert.ThrowsAny<TypeLoadException>(() => analysis.GetAwaiter().GetResult());
            Assert.Equal(before, StaticResolver.UserRequestService.GetLastAppCrashAnalysis());
        }

        /// <summary>
        /// The tray's service while the device is not yet registered: its first three devices have
        /// no id. Notes when the device is asked for.
        /// </summary>
        private sealed class UnregisteredDeviceService : RealProxy
        {
            private readonly List<DateTime> _asked;

            public UnregisteredDeviceService(List<DateTime> asked) : base(typeof(IUserRequestService)) => _asked = asked;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object answer = null;
                if (call.MethodName == "get_Device")
                {
                    _asked.Add(DateTime.Now);
                    answer = new Device { Uuid = _asked.Count < 4 ? "" : "registered" };
                }
                else if (call.MethodName == "get_Shop")
                {
                    answer = new Shop();
                }

                return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// The tray as Program.Main builds it, from the service's shop and device.
        /// </summary>
        private static SystemTray NewTray()
        {
            var device = StaticResolver.UserRequestService.Device;
            return new SystemTray(StaticResolver.UserRequestService.Shop, device.CustomerName,
                device.BrinefenOptionStorage.SystemTrayText, device.BrinefenOptionStorage.SystemTrayHidden);
        }
    }

    [Collection("Tray")]
    public class TrayUpdateTests
    {
        [Fact]
        public void ATrayUpdateThatTheServicePushesChangesTheTrayText()
        {
            var monitoring = new MonitoringService();
            var host = new ServiceHost(monitoring);
            host.AddServiceEndpoint(typeof(IMonitoringService), new BasicHttpBinding(), "http://127.0.0.1:8765/Monitoring");
            var context = SynchronizationContext.Current;
            using (Tray.AsTheTrayApp())
            {
                host.Open();
                // The tray's UI thread as this test thread: Mono's WindowsFormsSynchronizationContext
                // posts to the thread that first used the class, which may be another test's.
                SynchronizationContext.SetSynchronizationContext(new ControlContext());
                var tray = new SystemTray(new Shop { Name = "Old Shop" }, "Ann Example", "Old text", false);
                var session = new MonitoringReliableSession(tray, new Shop(), new PowerShellScriptRunner());
                try
                {
                    monitoring.Push(new MonitoringEvent { Type = MonitoringEventType.TrayUpdate, Shop = new Shop { Name = "New Shop" }, TrayText = "Pushed text" });

                    Tray.WaitFor(() => Tray.Field<NotifyIcon>(tray, "notifyIcon").Text == "Pushed text");
                }
                finally
                {
                    session.Dispose();
                    tray.Dispose();
                    host.Close();
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }
        }

        private sealed class ControlContext : SynchronizationContext
        {
            private readonly Control _control = new Control();

            public ControlContext() => _control.CreateControl();

            public override void Post(SendOrPostCallback d, object state) => _control.BeginInvoke(d, state);
        }
    }

    internal static class Tray
    {
        private static int _typeResolve;

        /// <summary>
        /// This process as the tray app sees itself: the product name that its entry file gives
        /// (the test host's file names another product, restored on dispose) and what Program.Main
        /// sets before its first service call: no WinForms synchronization context, the contracts'
        /// assembly for Mono's WCF.
        /// </summary>
        public static IDisposable AsTheTrayApp()
        {
            if (Interlocked.Exchange(ref _typeResolve, 1) == 0)
            {
                WindowsFormsSynchronizationContext.AutoInstall = false;
                AppDomain.CurrentDomain.TypeResolve += (s, e) => typeof(IUserRequestService).Assembly;
            }

            var name = typeof(ProductNameProvider).GetField("<Name>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
            var before = name.GetValue(ProductNameProvider.Instanse);
            name.SetValue(ProductNameProvider.Instanse, "Jalmetec");
            return new Restore(() => name.SetValue(ProductNameProvider.Instanse, before));
        }

        /// <summary>
        /// Runs action on this thread while a timer closes each dialog that it opens (any but the
        /// tray's own windows), and gives the type names of the dialogs.
        /// </summary>
        public static List<string> ClosingForms(Action action, Action<Form> look = null)
        {
            var shown = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Assembly != typeof(NotifyIcon).Assembly || f.GetType().Name.Contains("MessageBox")).ToList())
                    {
                        shown.Add(form.GetType().Name);
                        look?.Invoke(form);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }

            return shown;
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    if (condition()) return;
                }
                catch (Exception) when (i < 120)
                {
                }

                Assert.True(i < 120, "waited a minute");
                Application.DoEvents();
                Thread.Sleep(500);
            }
        }

        public static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        public static void Call(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);

        public static Process Start(string fileName, string arguments) =>
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });


        private sealed class Restore : IDisposable
        {
            private readonly Action _restore;
            public Restore(Action restore) => _restore = restore;
            public void Dispose() => _restore();
        }
    }
}
