using System;
using System.Configuration.Install;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceProcess;
using LanlaLia.Utils;
using Newtonsoft.Json.Linq;
using PeltaVio;

namespace LanlaLia.Squirrel
{
    /// <summary>
    /// Unpacks the agent package that the installer carries as a resource ("&lt;prefix&gt;.agent.zip")
    /// into the install path: the service runner at its top, the agent's files in app-&lt;version&gt;
    /// beside it, where the runner looks for the newest one.
    /// </summary>
    public class NewGenerationInstaller
    {
        public const string RunnerFileName = "Jalmetec.Service.Runner.exe";
        public const string UninstallerFileName = "Jalmetec.Uninstaller.exe";
        private const string AppFolderInPackage = "app/";

        private readonly string _resourceName;
        private readonly Action<bool, string, Exception> _log;
        private string _installPath;
        private string _appPath;

        public NewGenerationInstaller(string resourcePrefix, Action<bool, string, Exception> log)
        {
            _resourceName = resourcePrefix + ".agent.zip";
            _log = log;
        }

        /// <summary>
        /// Throws when the package is missing or cannot be written; files already there are replaced.
        /// The service URLs of the installation go into config.json beside the runner and the agent.
        /// </summary>
        public void Unpack(string installPath, InstallationConfig installationConfig)
        {
            var version = typeof(NewGenerationInstaller).Assembly.GetName().Version.ToString(3);
            _installPath = installPath;
            _appPath = Path.Combine(installPath, "app-" + version);

            using (var stream = typeof(NewGenerationInstaller).Assembly.GetManifestResourceStream(_resourceName)
                                ?? throw new FileNotFoundException("The agent package is not in the installer", _resourceName))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                {
                    var name = entry.FullName.Replace('\\', '/');
                    var target = name.StartsWith(AppFolderInPackage)
                        ? Path.Combine(_appPath, name.Substring(AppFolderInPackage.Length))
                        : Path.Combine(installPath, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }

            _log(false, $"Unpacked the agent into {installPath}", null);

            WriteConfig(installPath, installationConfig);
            WriteConfig(_appPath, installationConfig);
        }

        private static void WriteConfig(string folder, InstallationConfig installationConfig)
        {
            var path = Path.Combine(folder, Jalmetec.Tools.FileConfiguration.ConfigFileName);
            var json = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            json["JalmetecUrl"] = installationConfig.Url?.ToString();
            json["AuthUrl"] = installationConfig.BrinefenApiUrl?.ToString();
            json["UpdateUrl"] = installationConfig.EmbeddedConfig.Value.UpdateUrl;
            File.WriteAllText(path, json.ToString());
        }

        /// <summary>
        /// Records the uninstaller for a later install, then registers the runner as a service and
        /// starts it. Returns 0 when the runner is in place; a failed registration or start is
        /// logged as an error.
        /// </summary>
        public int RegisterService()
        {
            var runnerPath = Path.Combine(_installPath, RunnerFileName);
            if (!File.Exists(runnerPath))
            {
                _log(true, $"{runnerPath} is missing", null);
                return 2;
            }

            RegistryHandler.write_key("UninstallString2", Path.Combine(_appPath, UninstallerFileName));

            try
            {
                ManagedInstallerClass.InstallHelper(new[] { "/LogToConsole=false", runnerPath });
                using (var controller = new ServiceController(ServiceName))
                {
                    controller.Start();
                }
            }
            catch (Exception exception)
            {
                _log(true, "Registering or starting the service failed", exception);
            }

            return 0;
        }

        /// <summary>
        /// The runner names its service after its file name up to the first dot.
        /// </summary>
        public static string ServiceName => RunnerFileName.Split('.').First();
    }
}
