using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmetec.Tools;
using Xunit;

namespace Jalmetec.Tests
{
    public class ZenveViaFilesServiceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly FilesService _filesService = new FilesService();

        public class State
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public bool Active { get; set; } = true;
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void JsonIsWrittenIntoNewFoldersAndReadBack()
        {
            var path = Path.Combine(_folder, "sub", "state.json");

            _filesService.WriteJson(path, new State { Name = "a", Count = 2, Active = false });

            // Written in camelCase; the reader matches names regardless of case.
            Assert.Contains("\"count\": 2", File.ReadAllText(path));
            var state = _filesService.ReadJson<State>(path);
            Assert.Equal("a", state.Name);
            Assert.Equal(2, state.Count);
            Assert.False(state.Active);
        }

        [Fact]
        public async Task AJsonWriteThatFailsIsAFailure()
        {
            // The path is a folder, so no file can be written there.
            Directory.CreateDirectory(_folder);

            Assert.True(_filesService.TryWriteJson(_folder, new State()).IsFailure);
            Assert.True((await _filesService.TryWriteJsonAsync(_folder, new State())).IsFailure);
        }

        [Fact]
        public void EnumerateFilesWalksSubfoldersAndSkipsFolders()
        {
            _filesService.WriteAllText(Path.Combine(_folder, "a.txt"), "a");
            _filesService.WriteAllText(Path.Combine(_folder, "sub", "b.txt"), "b");

            var files = _filesService.EnumerateFiles(_folder, recursive: true).ToList();

            Assert.All(files, file => Assert.True(file.IsSuccess));
            Assert.Equal(new[] { "a.txt", "b.txt" }, files.Select(file => Path.GetFileName(file.Value)).OrderBy(name => name));
        }

        [Fact]
        public void AMissingFolderGivesAFailureItemAndCountsAsEmpty()
        {
            var missing = Path.Combine(_folder, "missing");

            var files = _filesService.EnumerateFiles(missing).ToList();

            Assert.True(Assert.Single(files).IsFailure);
            Assert.True(_filesService.DirectoryEmpty(missing).Value);
        }
    }
}
