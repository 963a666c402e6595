using System.IO;
using Xunit;

namespace Jalmetec.Tests
{
    public class CleanupHelperTests
    {
        [Fact]
        public void OldDeletesTheFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "a.txt"), "a");

            ProgramRunner.Run("Jalmetec.Uninstaller.Tools.exe", $"--old \"{folder}\"");

            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void TooFewArgumentsLeaveTheFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

            ProgramRunner.Run("Jalmetec.Uninstaller.Tools.exe", "--old");

            Assert.True(Directory.Exists(folder));
            Directory.Delete(folder);
        }
    }
}
