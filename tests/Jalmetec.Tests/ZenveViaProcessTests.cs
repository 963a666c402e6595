using System;
using System.Linq;
using ZenveVia.Common.Tools;
using Xunit;

namespace Jalmetec.Tests
{
    public class ZenveViaProcessTests
    {
        [Fact]
        public void AHiddenAppsOutputAndErrorLinesAreCollected()
        {
            var result = ProcessUtils.ExecuteHiddenApp(TimeSpan.FromSeconds(30), "/bin/sh",
                "-c \"echo hello; echo oops >&2\"", includeErrorToOutput: true);

            Assert.True(result.IsCompletedCorrectly);
            Assert.Equal(0, result.ExitCode);
            Assert.Contains(result.Output.Entries, entry => entry.Text == "hello" && !entry.IsError);
            Assert.Contains(result.Output.Entries, entry => entry.Text == "oops" && entry.IsError);
        }

        [Fact]
        public void AnAppPastItsTimeoutIsKilled()
        {
            var result = ProcessUtils.ExecuteHiddenApp(TimeSpan.FromMilliseconds(500), "/bin/sleep", "30");

            Assert.False(result.IsCompletedCorrectly);
            Assert.Null(result.ExitCode);
        }

        [Fact]
        public void ExeRunnerFailsOnANonZeroExitAndKeepsTheOutput()
        {
            var result = new ExeRunner().Run("/bin/sh", new[] { "-c", "\"echo partial; exit 3\"" }, TimeSpan.FromSeconds(30));

            Assert.True(result.IsFailure);
            Assert.Equal("partial", result.Error.Single().Text);
        }
    }
}
