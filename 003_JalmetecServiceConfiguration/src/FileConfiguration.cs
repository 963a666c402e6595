using System;
using System.IO;
using Jalmetec.Service.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalmetec.Tools
{
    /// <summary>
    /// Reads config.json beside the running program over a set of fallback values.
    /// </summary>
    public static class FileConfiguration
    {
        public const string ConfigFileName = "config.json";

        public static string JalmetecUrl => BrinefenServiceConfiguration.Instance.JalmetecUrl;

        public static string CloudLogsUrl => BrinefenServiceConfiguration.Instance.CloudLogsUrl;

        public static string Environment => BrinefenServiceConfiguration.Instance.Environment;

        /// <summary>
        /// Fills the fallback with the values the file gives; a missing or broken file leaves the
        /// fallback as it is.
        /// </summary>
        public static T ParseConfigJson<T>(T fallback)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
            try
            {
                if (!File.Exists(path))
                {
                    return fallback;
                }

                var json = JObject.Parse(File.ReadAllText(path));
                var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                JsonConvert.PopulateObject(json.ToString(), fallback, settings);
            }
            catch (Exception)
            {
                // a broken file leaves the fallback values
            }

            return fallback;
        }
    }
}
