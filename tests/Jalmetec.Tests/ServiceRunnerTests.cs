using System.IO;
using System.Linq;
using Jalmetec.Service.Runner;
using Xunit;

namespace Jalmetec.Tests
{
    public class ServiceRunnerTests
    {
        [Fact]
        public void NewestAppVersionFolderComesLast()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (var name in new[] { "app-1.9.0", "app-1.10.0", "app-1.2.3", "app-next", "logs" })
                Directory.CreateDirectory(Path.Combine(folder, name));

            var paths = RunnerBase.GetVersionFullPaths(folder);

            Assert.Equal(new[] { "app-1.2.3", "app-1.9.0", "app-1.10.0" }, paths.Select(Path.GetFileName));
            Directory.Delete(folder, true);
        }
    }
}
