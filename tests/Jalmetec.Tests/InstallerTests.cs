using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LanlaLia;
using LanlaLia.Services;
using LanlaLia.Utils;
using PeltaVio;
using Xunit;

namespace Jalmetec.Tests
{
    /// <summary>
    /// The installer in console mode against the server stand-in, started as a process; the
    /// installer's registry goes to a folder of its own (MONO_REGISTRY_PATH).
    /// </summary>
    public class InstallerTests : IDisposable
    {
        private const string Key = "installer-test-key";
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly string _url;
        private readonly Process _server;

        public InstallerTests()
        {
            var port = ProgramRunner.FreePort();
            _url = $"http://127.0.0.1:{port}";
            _server = Process.Start(new ProcessStartInfo("mono", $"\"{ProgramRunner.PathOf("ServerStandIn.exe")}\" {port} {Key}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            _server.StandardOutput.ReadLine(); // "listening on"
        }

        public void Dispose()
        {
            _server.Kill();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private int Install(string arguments)
        {
            var config = Convert.ToBase64String(Encoding.UTF8.GetBytes(
                $"{{\"JalmetecUrl\":\"{_url}\",\"AuthUrl\":\"{_url}\",\"UpdateUrl\":\"{_url}\"}}"));
            var info = new ProcessStartInfo("mono", $"\"{ProgramRunner.PathOf("LanlaLia.exe")}\" --console {arguments.Replace("CONFIG", config)}")
            {
                UseShellExecute = false,
                WorkingDirectory = _folder,
            };
            // Mono has no ProgramFiles, which the default install path is made of.
            info.EnvironmentVariables["ProgramFiles"] = _folder;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_folder, "registry");
            using (var process = Process.Start(info))
            {
                Assert.True(process.WaitForExit(180000));
                return process.ExitCode;
            }
        }

        [Fact]
        public void ConsoleInstallCreatesTheDeviceAndUnpacksTheAgent()
        {
            var agent = Path.Combine(_folder, "agent");

            Assert.Equal(0, Install($"--config-json CONFIG -k {Key} -i \"{agent}\""));

            Assert.True(File.Exists(Path.Combine(agent, "Jalmetec.Service.Runner.exe")));
            Assert.True(File.Exists(Path.Combine(agent, "app-0.0.0", "Jalmetec.Service.exe")));
            var values = File.ReadAllText(Path.Combine(_folder, "registry", "LocalMachine", "software", "wow6432node", "zenvevia", "jalmetec", "values.xml"));
            var uuid = System.Text.RegularExpressions.Regex.Match(values, "name=\"UUID\"[^>]*>([^<]+)<").Groups[1].Value;
            using (var client = new WebClient())
            {
                // the stand-in answers 404 for a device it did not create
                Assert.Contains("Stand-in Shop", client.DownloadString($"{_url}/device_api/sync_device?device_uuid={uuid}"));
            }
        }

        [Fact]
        public void RefusedKeyEndsWithExitCode4AndInstallsNothing()
        {
            var agent = Path.Combine(_folder, "agent");

            Assert.Equal(4, Install($"--config-json CONFIG -k unknown-key -i \"{agent}\""));
            Assert.False(Directory.Exists(agent));
        }

        [Fact]
        public void MissingConfigJsonEndsWithExitCode2()
        {
            Assert.Equal(2, Install($"-k {Key}"));
        }

        [Fact]
        public void RelativeInstallPathEndsWithExitCode5()
        {
            Assert.Equal(5, Install($"--config-json CONFIG -k {Key} -i agent"));
        }

        [Fact]
        public void ProgressAndRebootFormsOpen()
        {
            using (var progress = new FrmProgress(0))
            using (var reboot = new FrmRebootRequired(new InstallationConfig()))
            {
                progress.Show();
                progress.SetMessage("Checking requirements");
                reboot.Show();
                Assert.True(progress.Visible && reboot.Visible);
            }
        }

        [Fact]
        public void SavedTriggersTurnOffTheKnownOnesLeftOutOfTheSelection()
        {
            try
            {
                RegistryHandler.write_key("bsod_trigger", "True");

                TriggersUtils.SaveTriggers(new InstallationConfig { Triggers = new List<string> { "app_crash" } });

                // Read through a fresh key: read_key keeps its key open, which a later delete of the key leaves stale.
                Assert.Equal(("True", "False"), ((string)RegistryHandler.RegKey.GetValue("app_crash_trigger"), (string)RegistryHandler.RegKey.GetValue("bsod_trigger")));
            }
            finally
            {
                foreach (var trigger in new[] { "app_crash", "bsod", "defrag", "device_manager", "firewall", "low_hd_space", "no_av", "smart_failure" })
                {
                    RegistryHandler.delete_key(trigger + "_trigger");
                }
            }
        }

        [Fact]
        public void JwtPayloadParserReadsASignedToken()
        {
            string Encode(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var signed = Encode(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." +
                         Encode(Encoding.UTF8.GetBytes("{\"version\":1,\"install\":{\"shop\":\"shop-key\",\"customer_id\":12,\"folder_id\":34}}"));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("secret")))
            {
                signed += "." + Encode(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed)));
            }

            Assert.True(new JwtPayloadParser().TryParseJwtPayload(signed, out var payload));
            Assert.Equal(("shop-key", 12, 34), (payload.ApiKey, payload.CustomerId, payload.FolderId));
            Assert.Equal(signed, JwtEncoder.EncodeJws(JwtEncoder.DecodeJws(signed)));
        }
    }
}
