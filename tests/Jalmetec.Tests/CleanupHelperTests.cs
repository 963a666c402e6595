using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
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
        public void OldRetriesASubfolderWhoseFileIsLockedForAWhile()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var file = Path.Combine(folder, "sub", "a.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "a");
            // An immutable file can't be deleted, even by root; it is freed once the helper's five tries
            // of the file itself have failed.
            Process.Start("chattr", $"+i \"{file}\"").WaitForExit();
            var unlock = Task.Delay(8000).ContinueWith(_ => Process.Start("chattr", $"-i \"{file}\"").WaitForExit());

            ProgramRunner.Run("Jalmetec.Uninstaller.Tools.exe", $"--old \"{folder}\"");

            unlock.Wait();
            var deleted = !Directory.Exists(folder);
            if (!deleted) Directory.Delete(folder, true);
            Assert.True(deleted);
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
