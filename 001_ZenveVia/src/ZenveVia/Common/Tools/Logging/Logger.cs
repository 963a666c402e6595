using System;
using System.IO;
using System.Reflection;
using Serilog;
using Serilog.Events;

namespace ZenveVia.Common.Tools.Logging
{
    /// <summary>
    /// Sets up the static Serilog logger: a daily file under the product's logs folder, and after
    /// ConfigureRemote also the cloud-logs URL over HTTP. Rollbar's and Elastic's own services are not
    /// used; their keys are accepted and stay empty.
    /// </summary>
    public static class Logger
    {
        public enum Mode
        {
            Production,
            Staging
        }

        public const string MainModuleRollbarToken = "";

        private const string OutputTemplate =
            "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] v{AssemblyVersion} {Scope} {Message:lj}{NewLine}{Exception}";

        private static LogEventLevel _minimumLevel = LogEventLevel.Information;

        /// <summary>
        /// With debug, Debug events are written too; otherwise Information and above.
        /// </summary>
        public static void ConfigureLocal(bool debug = false, string assemblyVersion = null)
        {
            _minimumLevel = debug ? LogEventLevel.Debug : LogEventLevel.Information;
            Log.Logger = CreateLocalConfiguration(assemblyVersion).CreateLogger();
        }

        public static void ConfigureRemote(string rollbarToken, string environment, string uuid, string customerName,
            string customerId = "", string shopName = "", string assemblyVersion = null, string cloudLogsUrl = null)
        {
            var configuration = CreateLocalConfiguration(assemblyVersion)
                .Enrich.WithProperty("Environment", environment)
                .Enrich.WithProperty("Uuid", uuid)
                .Enrich.WithProperty("CustomerName", customerName)
                .Enrich.WithProperty("CustomerId", customerId)
                .Enrich.WithProperty("ShopName", shopName);

            // Without a URL only the local sinks stay.
            if (!string.IsNullOrWhiteSpace(cloudLogsUrl))
            {
                configuration.WriteTo.Http(cloudLogsUrl, queueLimitBytes: null);
            }

            var previous = Log.Logger;
            Log.Logger = configuration.CreateLogger();
            (previous as IDisposable)?.Dispose();
        }

        public static void ConfigureRemote(Mode environment, string uuid, string customerName, string customerId,
            string shopName, string assemblyVersion, AgentType agentType, string elasticApiKey, string telemetryApiKey,
            string cloudLogsUrl = null)
        {
            ConfigureRemote(MainModuleRollbarToken, environment.ToString().ToLowerInvariant(), uuid, customerName,
                customerId, shopName, assemblyVersion, cloudLogsUrl);
        }

        /// <summary>
        /// One file per program and day, e.g. "Jalmetec.App.Runner20240131.log", kept for a week.
        /// </summary>
        private static LoggerConfiguration CreateLocalConfiguration(string assemblyVersion)
        {
            var programName = Assembly.GetEntryAssembly()?.GetName().Name ?? ProductNameProvider.Instanse.Name;

            return new LoggerConfiguration()
                .MinimumLevel.Is(_minimumLevel)
                .Enrich.FromLogContext()
                .Enrich.WithProperty("AssemblyVersion", assemblyVersion ?? "")
                .WriteTo.File(
                    Path.Combine(PathUtils.ToProgramDataPath("logs"), programName + ".log"),
                    outputTemplate: OutputTemplate,
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 7,
                    shared: true);
        }
    }

    public enum AgentType
    {
        AgentWindows
    }

    public static class ElasticKeys
    {
        public const string DefaultApiKey = "";
        public const string TelemetryApiKey = "";
    }
}
