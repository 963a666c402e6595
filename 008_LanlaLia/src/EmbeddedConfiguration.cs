/*
 * Holds the three service URLs embedded with the installer and derives the logging environment
 * from the update URL. GetConfig turns raw bytes into an instance or a failed Result, and rejects
 * a configuration where any URL is blank.
 */
using System;
using System.Text;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools.Logging;
using Serilog;

namespace LanlaLia
{
    // we don't want any default values in case of error in json file
    // ReSharper disable once ClassNeverInstantiated.Global
    public class EmbeddedConfiguration
    {
        public EmbeddedConfiguration(string jalmetecUrl, string authUrl, string updateUrl)
        {
            JalmetecUrl = jalmetecUrl;
            AuthUrl = authUrl;
            UpdateUrl = updateUrl;
        }

        public string JalmetecUrl { get; }

        public string AuthUrl { get; }

        public string UpdateUrl { get; }

        public Logger.Mode Environment
        {
            get
            {
                // Production is chosen only when the update URL contains the production host text,
                // compared ignoring case; any other URL gives Staging.
                if (UpdateUrl.IndexOf("production.agentcloud.example", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return Logger.Mode.Staging;
                }

                return Logger.Mode.Production;
            }
        }

        public static Result<EmbeddedConfiguration> GetConfig(byte[] bytes)
        {
            try
            {
                var json = Encoding.UTF8.GetString(bytes).Trim();
                // Json.NET builds the object through the constructor, matching parameter names to
                // JSON keys; JSON text of null leaves config null, and the next line then throws
                // into the catch.
                var config = Newtonsoft.Json.JsonConvert.DeserializeObject<EmbeddedConfiguration>(json);

                if (config.JalmetecUrl.IsNullOrWhiteSpace() || config.UpdateUrl.IsNullOrWhiteSpace() || config.AuthUrl.IsNullOrWhiteSpace())
                {
                    // The exception is thrown inside the try, so the URL details reach only the
                    // log and the caller gets the generic failure message.
                    throw new Exception("Config has been successfully read, but some of the urls is empty. " +
                                        $"ApiUrl: '{config.JalmetecUrl}', " +
                                        $"UpdateUrl: '{config.UpdateUrl}', " +
                                        $"BrinefenApiUrl: '{config.AuthUrl}'");
                }

                return Result.Success(config);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while reading config");
                return Result.Failure<EmbeddedConfiguration>("Something wrong with configuration");
            }
        }
    }
}
