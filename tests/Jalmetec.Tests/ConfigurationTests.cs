using System;
using System.IO;
using Jalmetec.Service.Configuration;
using Xunit;

namespace Jalmetec.Tests
{
    [Collection("config.json")]
    public class ConfigurationTests
    {
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");

        private static BrinefenServiceConfiguration CreateWith(string json)
        {
            var saved = File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : null;
            try
            {
                if (json == null) File.Delete(ConfigPath); else File.WriteAllText(ConfigPath, json);
                return BrinefenServiceConfiguration.Create();
            }
            finally
            {
                if (saved != null) File.WriteAllText(ConfigPath, saved); else File.Delete(ConfigPath);
            }
        }

        [Fact]
        public void UrlsComeFromTheFileAndTheRestFallsBack()
        {
            var configuration = CreateWith("{\"JalmetecUrl\":\"http://127.0.0.1:5000\",\"CloudLogsUrl\":\"http://127.0.0.1:5000/logs\"}");

            Assert.Equal("http://127.0.0.1:5000", configuration.JalmetecUrl);
            Assert.Equal("http://127.0.0.1:5000/logs", configuration.CloudLogsUrl);
            Assert.Equal("https://admin.api-service.example", configuration.AuthUrl);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{ not json")]
        public void MissingOrBrokenFileGivesTheFallback(string json)
        {
            var configuration = CreateWith(json);

            Assert.Equal("https://rmm.portal-service.example", configuration.JalmetecUrl);
            Assert.Equal("production", configuration.Environment);
        }
    }
}
