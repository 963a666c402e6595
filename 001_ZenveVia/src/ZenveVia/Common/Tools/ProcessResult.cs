using System.Collections.Generic;
using System.Linq;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// ExitCode is null when the process was killed at the timeout or could not be started.
    /// </summary>
    public class ProcessResult
    {
        public ProcessResult(int? exitCode, ProcessOutput output)
        {
            ExitCode = exitCode;
            Output = output;
        }

        public int? ExitCode { get; }

        public ProcessOutput Output { get; }

        /// <summary>
        /// The process ended within the timeout with exit code 0.
        /// </summary>
        public bool IsCompletedCorrectly => ExitCode == 0;

        public string ToAllOutput()
        {
            return string.Join("\n", Output.Entries.Select(entry => entry.Text));
        }

        public override string ToString()
        {
            return $"exit code: {ExitCode?.ToString() ?? "none"}, output: {ToAllOutput()}";
        }
    }

    public class ProcessOutput
    {
        public List<ProcessOutputEntry> Entries { get; } = new List<ProcessOutputEntry>();
    }

    /// <summary>
    /// One line the process wrote; IsError marks a line from its error stream.
    /// </summary>
    public class ProcessOutputEntry
    {
        public ProcessOutputEntry(string text, bool isError)
        {
            Text = text;
            IsError = isError;
        }

        public string Text { get; }

        public bool IsError { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}
