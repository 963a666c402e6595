using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using Jalmetec.Tools.Services;
using Jalmetec.Tools.Storage;
using PeltaVio;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Threading;
using Xunit;

namespace Jalmetec.Tests
{
    public class JalmetecToolsTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Uri _baseUri;
        private readonly ConcurrentQueue<string> _requested = new ConcurrentQueue<string>();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();

        private class Sink : ILogEventSink
        {
            public readonly ConcurrentQueue<LogEvent> Events = new ConcurrentQueue<LogEvent>();

            public void Emit(LogEvent logEvent) => Events.Enqueue(logEvent);
        }

        public JalmetecToolsTests()
        {
            _baseUri = new Uri($"http://127.0.0.1:{ProgramRunner.FreePort()}/");
            _listener.Prefixes.Add(_baseUri.ToString());
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// Answers each request with the bytes set for its path, or 404.
        /// </summary>
        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _requested.Enqueue(context.Request.Url.PathAndQuery);
                byte[] body;
                lock (_files)
                {
                    _files.TryGetValue(context.Request.Url.AbsolutePath, out body);
                }

                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }

                context.Response.Close();
            }
        }

        private string Serves(string path, byte[] body)
        {
            lock (_files)
            {
                _files[path] = body;
            }

            return new Uri(_baseUri, path.TrimStart('/')).ToString();
        }

        private static string MakeZip(params (string Name, string Text)[] entries)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var (name, text) in entries)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    var bytes = Encoding.UTF8.GetBytes(text);
                    zip.Write(bytes, 0, bytes.Length);
                    zip.CloseEntry();
                }
            }

            return path;
        }

        private static string NewFolder() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        [Fact]
        public void DebugHandlerWritesTheLevelsTheCallersName()
        {
            var sink = new Sink();
            var previous = Log.Logger;
            Log.Logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(sink).CreateLogger();
            try
            {
                var error = new InvalidOperationException("boom");
                DebugHandler.Write("JalmetecTools install failed", DebugType.ERROR, error);
                DebugHandler.write_debug("JalmetecTools dumped", DebugType.SUCCESS);
                DebugHandler.print_section("JalmetecTools section");
            }
            finally
            {
                Log.Logger = previous;
            }

            var events = sink.Events.Where(e => e.MessageTemplate.Text.Contains("JalmetecTools")).ToList();
            var failed = events.Single(e => e.MessageTemplate.Text == "JalmetecTools install failed");
            Assert.Equal(LogEventLevel.Error, failed.Level);
            Assert.Equal("boom", failed.Exception.Message);
            Assert.Equal(LogEventLevel.Information, events.Single(e => e.MessageTemplate.Text == "JalmetecTools dumped").Level);
            Assert.Contains(events, e => e.MessageTemplate.Text == "Start - JalmetecTools section");
        }

        [Fact]
        public void RegistryHandlerWritesReadsAndDeletesAValue()
        {
            var name = "JalmetecTools_" + Guid.NewGuid().ToString("N");
            try
            {
                RegistryHandler.write_key(name, "42");
                Assert.Equal("42", RegistryHandler.read_key(name));

                RegistryHandler.delete_key(name);
                Assert.Equal("none", RegistryHandler.read_key(name, "none"));
            }
            finally
            {
                RegistryHandler.delete_key(name);
            }
        }

        [Fact]
        public void LanguageHandlerReadsTheLanguagesTheServerSends()
        {
            Serves("/api/device_api/languages", Encoding.UTF8.GetBytes("{\"languages\":[\"en\",\"de\"]}"));

            var languages = LanguageHandler.get_languages(new Uri(_baseUri, "api").ToString(), "key1");

            Assert.Equal(new[] { "en", "de" }, languages);
            Assert.Contains("/api/device_api/languages?shop_api_key=key1", _requested);
        }

        [Fact]
        public void LanguageHandlerFallsBackToEnglishWhenTheServerFails()
        {
            var languages = LanguageHandler.get_languages(new Uri(_baseUri, "missing").ToString(), "key1");

            Assert.Equal(new[] { "en" }, languages);
        }

        [Fact]
        public void ZipServiceTestsAndExtractsARealArchive()
        {
            var zip = MakeZip(("a.txt", "alpha"), ("sub/b.txt", "beta"));
            var broken = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            File.WriteAllText(broken, "not a zip");
            var folder = NewFolder();
            try
            {
                var service = new ZipService();
                Assert.True(service.TestArchive(zip).Value);
                Assert.False(service.TestArchive(broken).Value);

                Assert.True(service.ExtractArchive(zip, folder).IsSuccess);
                Assert.Equal("beta", File.ReadAllText(Path.Combine(folder, "sub", "b.txt")));
            }
            finally
            {
                File.Delete(zip);
                File.Delete(broken);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ZipperUnzipsSkipsEntriesOutsideTheFolderAndDeletesTheArchive()
        {
            var parent = NewFolder();
            var folder = Directory.CreateDirectory(Path.Combine(parent, "out")).FullName;
            var zip = MakeZip(("a.txt", "alpha"), ("../evil.txt", "evil"));
            try
            {
                Zipper.UnZip(zip, folder);

                Assert.Equal("alpha", File.ReadAllText(Path.Combine(folder, "a.txt")));
                Assert.False(File.Exists(Path.Combine(parent, "evil.txt")));
                Assert.False(File.Exists(zip));
            }
            finally
            {
                File.Delete(zip);
                Directory.Delete(parent, true);
            }
        }

        [Fact]
        public async Task TempDownloadServiceDownloadsIntoATempFileThatDisposeDeletes()
        {
            var url = Serves("/files/report.pdf", Encoding.UTF8.GetBytes("report"));

            var result = await new TempDownloadService(new FilesService()).DownloadIntoTempFile(url, "report.pdf");

            Assert.True(result.IsSuccess, result.IsFailure ? result.Error : null);
            var path = result.Value.TempFilePath;
            Assert.StartsWith("report_", Path.GetFileName(path));
            Assert.EndsWith(".pdf", path);
            Assert.Equal("report", File.ReadAllText(path));

            result.Value.Dispose();
            Assert.False(File.Exists(path));
        }

        public sealed record JalmetecToolsState : StateBase
        {
            public string Name { get; set; }
        }

        [Fact]
        public async Task FileStorageReadsTheStateThatAFailedMoveLeftInTheTemporaryFile()
        {
            var target = Path.Combine(new PathUtils().GetDataFolderPath(), nameof(JalmetecToolsState) + ".json");
            // A folder in the state file's place: the write deletes no file, and its move fails.
            Directory.CreateDirectory(target);
            try
            {
                using (var storage = new FileStorage<JalmetecToolsState>(null, new PathUtils(), new FilesService(), await new AsyncLock().LockAsync(), Log.Logger))
                {
                    Assert.True((await storage.WriteAsync(new JalmetecToolsState { Name = "kept" })).IsFailure);

                    Assert.Equal("kept", (await storage.ReadAsync()).Name);
                }
            }
            finally
            {
                Directory.Delete(target);
                File.Delete(target + "~");
            }
        }

        [Fact]
        public void BrandingServiceDownloadsTheIconAndTheLogo()
        {
            var icon = Serves("/branding/icon", new byte[] { 1, 2, 3 });
            var logo = Serves("/branding/logo", new byte[] { 4, 5 });
            var images = PathUtils.ToProgramDataPath("Images");
            try
            {
                new BrandingService("Shop").DownloadIconAndLogo(icon, logo);

                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(images, "logo.ico")));
                Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(images, "logo.png")));
            }
            finally
            {
                File.Delete(Path.Combine(images, "logo.ico"));
                File.Delete(Path.Combine(images, "logo.png"));
            }
        }

        [Fact]
        public void BrandingServiceRecreatesTheShortcutWhenTheIconIsMissing()
        {
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var made = !Directory.Exists(desktop);
            var shortcut = Path.Combine(Directory.CreateDirectory(desktop).FullName, "JalmetecToolsShop.lnk");
            File.Delete(Path.Combine(PathUtils.ToProgramDataPath("Images"), "logo.ico"));
            File.WriteAllText(shortcut, "old");
            try
            {
                new BrandingService("JalmetecToolsShop").UpdateShortcut("/opt/app-1.0.0");

                Assert.True(File.Exists(shortcut));
                Assert.Contains("WorkingDirectory=/opt/app-1.0.0", File.ReadAllText(shortcut));
            }
            finally
            {
                File.Delete(shortcut);
                if (made)
                {
                    Directory.Delete(desktop);
                }
            }
        }

        [Fact]
        public void RemoteAppHandlerStartsAFileItemAndRefusesAnUnknownKind()
        {
            var marker = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "jalmetec-tools-app.sh");
            File.WriteAllText(script, $"#!/bin/sh\necho started >> \"{marker}\"\n");
            using (var chmod = System.Diagnostics.Process.Start("chmod", $"+x \"{script}\""))
            {
                chmod.WaitForExit();
            }

            try
            {
                var application = new Uri(_baseUri, "apps/jalmetec-tools-app.sh").ToString();
                var apps = new[]
                {
                    new RemoteApplication { Title = "Tool", Type = "file", Application = application },
                    new RemoteApplication { Title = "Other", Type = "exe", Application = application },
                };

                RemoteAppHandler.run_app("Other", apps);
                Thread.Sleep(500);
                Assert.False(File.Exists(marker));

                RemoteAppHandler.run_app("Tool", apps);
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (!File.Exists(marker) && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(100);
                }

                Assert.True(File.Exists(marker));
            }
            finally
            {
                File.Delete(script);
                File.Delete(marker);
            }
        }

        [Fact]
        public void RemoteAppHandlerPassesEachScriptQueryValueAsOneArgument()
        {
            var folder = NewFolder();
            var marker = Path.Combine(folder, "args");
            var shell = Path.Combine(folder, "powershell.exe");
            File.WriteAllText(shell, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > \"{marker}~\" && mv \"{marker}~\" \"{marker}\"\n");
            using (var chmod = System.Diagnostics.Process.Start("chmod", $"+x \"{shell}\""))
            {
                chmod.WaitForExit();
            }

            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            try
            {
                // In a domain of its own: under Mono, System.Web's query parsing swaps the domain's
                // configuration system, and the WCF clients of other tests read the test's config.
                var domain = AppDomain.CreateDomain("RemoteAppHandler", null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(RunScriptApplication);
                AppDomain.Unload(domain);
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (!File.Exists(marker) && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(100);
                }

                Assert.Equal(new[] { "-name", "a b", "-quote", "say \"hi\"" }, File.ReadAllLines(marker).Skip(4));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        private static void RunScriptApplication()
        {
            var application = "http://127.0.0.1/apps/tool.ps1?name=a%20b&quote=say%20%22hi%22";
            RemoteAppHandler.run_app("Script", new[] { new RemoteApplication { Title = "Script", Type = "file", Application = application } });
        }

        [Fact]
        public void ThrottlerDropsEarlyCallsWithoutRestartingTheClock()
        {
            var throttler = new Throttler(400);
            var runs = 0;

            throttler.Throttle(() => runs++);
            Thread.Sleep(250);
            throttler.Throttle(() => runs++);
            Assert.Equal(1, runs);

            Thread.Sleep(250);
            throttler.Throttle(() => runs++);
            Assert.Equal(2, runs);
        }
    }
}
