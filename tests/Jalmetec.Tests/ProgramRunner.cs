using System;
using System.Diagnostics;
using System.IO;

namespace Jalmetec.Tests
{
    /// <summary>
    /// Starts one of the built programs beside the tests under Mono and waits for it.
    /// </summary>
    public static class ProgramRunner
    {
        public static string PathOf(string fileName) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

        public static (int ExitCode, string Output) Run(string exe, string arguments, int timeoutMs = 120000)
        {
            var info = new ProcessStartInfo("mono", $"\"{PathOf(exe)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                    throw new TimeoutException($"{exe} {arguments} did not end");
                }
                return (process.ExitCode, output.Result + error.Result);
            }
        }
    }
}
