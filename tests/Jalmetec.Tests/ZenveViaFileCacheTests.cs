using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Jalmetec.Tools;
using ZenveVia.Common.Tools.Services;
using ZenveVia.Common.Tools.Services.EncryptionService;
using ZenveVia.Common.Tools.Services.LocalFileCacheService;
using Xunit;

namespace Jalmetec.Tests
{
    public class ZenveViaFileCacheTests : IDisposable
    {
        private readonly string _serviceFolder = "tests-" + Guid.NewGuid().ToString("N");
        private readonly string _temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private string CachePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brinefen", "cache", _serviceFolder);

        private FileCacheService CreateCache(RetentionSettings settings)
        {
            var filesService = new FilesService();
            var secretManager = new EncryptionSecretManager(filesService);
            return new FileCacheService(filesService, new FilesServiceWithLock(filesService, secretManager), secretManager,
                new RetentionPolicyExecutor(settings), _serviceFolder);
        }

        public void Dispose()
        {
            Directory.Delete(_temp, true);
            if (Directory.Exists(CachePath))
                Directory.Delete(CachePath, true);
        }

        [Fact]
        public void ACachedFileIsStoredEncryptedAndRestored()
        {
            // Retention off: the cleanup that starts with the service stays out of this test.
            var cache = CreateCache(new RetentionSettings(60, 10, 1000000, false));
            var source = Path.Combine(_temp, "logo.png");
            File.WriteAllText(source, "logo content");

            var added = cache.AddFileToCache("http://127.0.0.1/logo.png?v=1", new Dictionary<string, string> { { "ETag", "\"1\"" } }, source);

            Assert.True(added.IsSuccess, added.IsFailure ? added.Error : null);
            var dataFile = Assert.Single(Directory.GetFiles(CachePath, "*.dat"));
            Assert.DoesNotContain("logo content", File.ReadAllText(dataFile));

            // The query is not part of the entry's identity.
            var status = cache.GetFileCacheStatus("http://127.0.0.1/logo.png");
            Assert.Equal("\"1\"", status.Value.MetaData.Tags["ETag"]);

            var output = Path.Combine(_temp, "restored.png");
            Assert.True(cache.TryGetFile("http://127.0.0.1/logo.png", output).IsSuccess);
            Assert.Equal("logo content", File.ReadAllText(output));
        }

        [Fact]
        public void AShorterFileReplacesALongerEntryWhole()
        {
            var cache = CreateCache(new RetentionSettings(60, 10, 1000000, false));
            var source = Path.Combine(_temp, "logo.png");
            foreach (var content in new[] { new string('x', 100), "logo" })
            {
                File.WriteAllText(source, content);
                Assert.True(cache.AddFileToCache("http://127.0.0.1/logo.png", null, source).IsSuccess);
            }

            var output = Path.Combine(_temp, "restored.png");
            Assert.True(cache.TryGetFile("http://127.0.0.1/logo.png", output).IsSuccess);
            Assert.Equal("logo", File.ReadAllText(output));
        }

        [Fact]
        public void DisposingOneCacheLeavesAnotherWorking()
        {
            CreateCache(new RetentionSettings(60, 10, 1000000, false)).Dispose();
            var cache = CreateCache(new RetentionSettings(60, 10, 1000000, false));
            var source = Path.Combine(_temp, "logo.png");
            File.WriteAllText(source, "logo");

            var added = cache.AddFileToCache("http://127.0.0.1/logo.png", null, source);

            Assert.True(added.IsSuccess, added.IsFailure ? added.Error : null);
        }

        [Fact]
        public void CleanupOnStartDropsStrayAndExpiredFilesAndKeepsTheNewestEntries()
        {
            Directory.CreateDirectory(CachePath);
            var start = DateTime.UtcNow.AddMinutes(-30);
            foreach (var name in new[] { "expired.dat", "expired.meta", "old.dat", "old.meta", "mid.dat", "mid.meta", "new.dat", "new.meta", "orphan.dat", "stray.txt" })
                File.WriteAllText(Path.Combine(CachePath, name), name);
            File.SetLastAccessTimeUtc(Path.Combine(CachePath, "expired.dat"), start.AddMinutes(-60));
            File.SetLastAccessTimeUtc(Path.Combine(CachePath, "old.dat"), start);
            File.SetLastAccessTimeUtc(Path.Combine(CachePath, "mid.dat"), start.AddMinutes(1));
            File.SetLastAccessTimeUtc(Path.Combine(CachePath, "new.dat"), start.AddMinutes(2));

            // At most two entries are kept; the cleanup runs as the service starts.
            CreateCache(new RetentionSettings(60, 2, 1000000, true));

            var expected = new[] { "mid.dat", "mid.meta", "new.dat", "new.meta" };
            string[] left = null;
            for (var i = 0; i < 100; i++)
            {
                left = Directory.GetFiles(CachePath).Select(Path.GetFileName).OrderBy(name => name).ToArray();
                if (left.SequenceEqual(expected))
                    break;
                Thread.Sleep(100);
            }

            Assert.Equal(expected, left);
        }
    }
}
