/*
 * Loads a service implementation from an app-<version> subdirectory beside the entry executable
 * and calls its methods by name through reflection. The constructor tries the highest version
 * first and falls back to lower ones. It then points the domain's configuration at the
 * implementation's .config in that directory and resolves further dependencies from there. One
 * implementation instance is created on the first instance call and reused. When loading fails at
 * start, the implementation's runtime section can be copied into the runner's own config, after
 * which the process exits so a fresh process reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Jalmetec.Service.Runner
{
    public class RunnerBase
    {
        /// <summary>
        /// Process exit code, used only after a new runner config has been written.
        /// </summary>
        private const int ExitCodeFallbackConfigBuilt = 237;

        /// <summary>
        /// The directory actually used. It is the newest one unless loading from it threw.
        /// </summary>
        private readonly string _latestVersionFullPath;
        private readonly Type _mainType;
        private readonly string _assemblyName;
        /// <summary>
        /// The runner's own config path as it stood before SetConfigurationFile redirected the
        /// domain. BuildFallbackConfig overwrites this file.
        /// </summary>
        private readonly string _serviceRunnerConfigPath;

        private object _mainObject;
        /// <summary>
        /// Set only when a config was actually written. A failed or unchanged build leaves it
        /// false.
        /// </summary>
        private bool _fallbackConfigurationIsBuilt;

        /// <summary>
        /// Runs before the first RunnerBase is constructed, so the hook is set up before any
        /// implementation assembly loads.
        /// </summary>
        static RunnerBase()
        {
            SetupDebugHook();
        }

        public RunnerBase(string assemblyName, string typeName)
        {
            _assemblyName = assemblyName;

            var versionFullPaths = GetVersionFullPaths();

            if (versionFullPaths.Count == 0)
                throw new Exception("Not found any 'app-' sub-directory.");

            // Walks from the highest version down. With 1.9.0 and 1.10.0, 1.10.0 is tried first
            // and 1.9.0 only if that load throws. An exception on the lowest version propagates.
            for (var i = versionFullPaths.Count - 1; i >= 0; i--)
            {
                try
                {
                    _latestVersionFullPath = versionFullPaths[i];
                    // Read before SetConfigurationFile changes it, so it still names the runner's
                    // own config file.
                    _serviceRunnerConfigPath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    _mainType = LoadMainType(assemblyName, typeName);
                }
                catch (Exception)
                {
                    if (i == 0)
                        throw;
                    else
                        continue;
                }

                break;
            }

            // Runs after the loop so it uses the directory that loaded.
            SetConfigurationFile(assemblyName + ".config");

            // Registered after the main type loads. Dependencies that normal probing misses are
            // then looked up in the same directory.
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        public object InvokeMethod(string methodName, object[] parameters = null)
        {
            // Created with the public parameterless constructor on first use and reused, so
            // OnStart, OnStop and session events reach the same object. GetMethod needs a single
            // public method with that name. Exceptions thrown by the method arrive wrapped in
            // TargetInvocationException.
            if (_mainObject == null)
                _mainObject = Activator.CreateInstance(_mainType);
            return _mainType.GetMethod(methodName).Invoke(_mainObject, parameters);
        }

        public object InvokeStaticMethod(string methodName, object[] parameters = null)
        {
            return _mainType.GetMethod(methodName).Invoke(null, parameters);
        }

        public void BuildServiceConfigAndRestart()
        {
            if (_fallbackConfigurationIsBuilt)
                return;

            // Exits only if a file was written. When nothing changed or building failed, control
            // returns and the caller rethrows.
            _fallbackConfigurationIsBuilt = BuildFallbackConfig();

            if(_fallbackConfigurationIsBuilt)
                Environment.Exit(ExitCodeFallbackConfigBuilt);
        }

        private void SetConfigurationFile(string configName)
        {
            // Redirects configuration reads to the implementation's config in the chosen directory
            // instead of the runner's.
            var configInLatestApp = Path.Combine(_latestVersionFullPath, configName);
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configInLatestApp);
            // Mono ignores APP_CONFIG_FILE in SetData; its configuration reads the domain's own setup.
            if (typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(AppDomain.CurrentDomain) is AppDomainSetup monoSetup)
                monoSetup.ConfigurationFile = configInLatestApp;
        }

        private static IList<string> GetVersionFullPaths()
        {
            var baseDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (baseDirectory == null)
                throw new Exception("Not found the service location.");

            return GetVersionFullPaths(baseDirectory);
        }

        internal static IList<string> GetVersionFullPaths(string baseDirectory)
        {
            var versions = new SortedList<Version, string>();
            var subDirectories = Directory.GetDirectories(baseDirectory, "app-*", SearchOption.TopDirectoryOnly);
            foreach (var subDirectory in subDirectories)
            {
                var subDir = new DirectoryInfo(subDirectory).Name;
                // Strips the app- prefix. Names that do not parse, such as app-beta, are skipped.
                // SortedList orders by Version, so app-1.10.0 sorts after app-1.9.0, unlike string
                // order.
                if (Version.TryParse(subDir.Substring("app-".Length, subDir.Length - "app-".Length), out var version))
                    versions.Add(version, subDirectory);
            }

            // Ascending by version. The list is empty when no directory qualifies, which the
            // constructor rejects.
            return versions.Values;
        }

        private Type LoadMainType(string assemblyName, string typeName)
        {
            var assemblyFullPath = Path.Combine(_latestVersionFullPath, assemblyName);
            var assembly = Assembly.LoadFrom(assemblyFullPath);
            return assembly.GetType(typeName);
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name);
            try
            {
                // Satellite resource requests get null, so resource fallback proceeds without
                // loading a file of that name.
                if (assemblyName.Name.EndsWith(".resources"))
                    return null;

                // Looks for Name.dll, then Name.exe, in the chosen directory, without comparing
                // the requested version or culture. Any exception or no match returns null, and
                // the load fails as it would without the handler.
                var baseFileName = Path.Combine(_latestVersionFullPath, assemblyName.Name);
                var dllFileName = baseFileName + ".dll";
                if (File.Exists(dllFileName))
                    return Assembly.LoadFile(dllFileName);

                var exeFileName = baseFileName + ".exe";
                if (File.Exists(exeFileName))
                    return Assembly.LoadFile(exeFileName);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns false when the implementation config or its runtime section is missing, when the
        /// result equals the current runner config, or on any error. It returns true only after the
        /// file is saved.
        /// </summary>
        private bool BuildFallbackConfig()
        {
            var result = true;

            try
            {
                var latestSSLServiceConfigPath = Path.Combine(_latestVersionFullPath, _assemblyName + ".config");
                if (!File.Exists(latestSSLServiceConfigPath))
                {
                    Console.WriteLine($"Assembly config file not found at: {latestSSLServiceConfigPath}");
                    return false;
                }

                var latestRuntimeXmlElem = XDocument.Load(latestSSLServiceConfigPath)
                        .Element("configuration")?
                        .Element("runtime");
                if (latestRuntimeXmlElem == null)
                {
                    Console.WriteLine("Runtime section not found in the config file.");
                    return false;
                }

                // The new config holds only the runtime section, so anything else in the runner's
                // existing config is replaced.
                var newConfig =
                    new XDocument(
                        new XDeclaration("1.0", "utf-8", null),
                        new XElement("configuration", latestRuntimeXmlElem));
                if(File.Exists(_serviceRunnerConfigPath))
                {
                    var currentConfig = XDocument.Load(_serviceRunnerConfigPath);

                    var currentHash = GetXmlHash(currentConfig);
                    var newHash = GetXmlHash(newConfig);
                    // Equal hashes mean the config already matches, so nothing is written and no
                    // exit follows. Without this check, every failed start would rewrite the file
                    // and exit again.
                    if(string.Equals(currentHash, newHash, StringComparison.Ordinal))
                    {
                        return false;
                    }
                }

                newConfig.Save(_serviceRunnerConfigPath);
            }
            catch (Exception e)
            {
                Console.WriteLine("Building config filed: " + e.ToString());
                result = false;
            }

            return result;
        }

        string GetXmlHash(XDocument doc)
        {
            // Both documents are serialised the same unindented way before the SHA-256 hash is
            // taken and Base64-encoded, so the strings can be compared directly.
            string xml = doc.ToString(SaveOptions.DisableFormatting);
            byte[] bytes = Encoding.UTF8.GetBytes(xml);

            using (var sha = SHA256.Create())
            {
                byte[] hashBytes = sha.ComputeHash(bytes);
                return Convert.ToBase64String(hashBytes);
            }
        }

        private static void SetupDebugHook()
        {
            var debugHook = new DebugHook();

            debugHook.WithFlags(DebugHookFlags.BigService).Hook();
        }
    }
}
