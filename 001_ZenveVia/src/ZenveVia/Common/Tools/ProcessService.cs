/*
 * Exposes process helpers behind IProcessService. Most methods forward directly to ProcessUtils.
 * The query and kill methods wrap their work so exceptions come back as Result failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public class ProcessService : IProcessService
    {
        public ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
            bool includeErrorToOutput = false, Dictionary<string, string> envVariables = null)
        {
            return ProcessUtils.ExecuteHiddenApp(timeout, filePath, arguments, includeErrorToOutput, envVariables);
        }

        public ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
            Action<string> outputAction, Action<string> errorAction,
            Dictionary<string, string> envVariables = null)
        {
            return ProcessUtils.ExecuteHiddenApp(timeout, filePath, arguments, outputAction, errorAction, envVariables);
        }

        public ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, string workingDirectory,
            Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null)
        {
            return ProcessUtils.ExecuteHiddenApp(timeout, filePath, arguments, workingDirectory, outputAction, errorAction,
                envVariables);
        }

        public Process StartHiddenApp(string filePath, string arguments,
            string workingDirectory, Action<string> outputAction, Action<string> errorAction,
            Dictionary<string, string> envVariables = null)
        {
            return ProcessUtils.StartHiddenApp(filePath, arguments, workingDirectory, outputAction, errorAction,
                envVariables);
        }

        public Result<bool> IsProcessRunning(string processName)
        {
            // Process.GetProcessesByName matches the process name without extension. The name and
            // a false value are passed to ResultExt.Try along with the check.
            return ResultExt.Try(() => Process.GetProcessesByName(processName).Any(), false, nameof(IsProcessRunning));
        }

        public Result<bool> IsProcessRunningByPath(string fullPath)
        {
            return ResultExt.Try(() =>
            {
                var isRunning = false;
                // Every matching process is enumerated and disposed, rather than stopping at the
                // first, so all returned handles are released.
                foreach (var process in ProcessUtils.GetProcessesByPath(fullPath))
                {
                    process.Dispose();
                    isRunning = true;
                }

                return isRunning;
            }, false, nameof(IsProcessRunningByPath));
        }
        
        /// <summary>
        /// Kills each process found at the path together with its tree. A failure on one process is
        /// ignored so the rest are still attempted. Only errors from finding processes make the
        /// Result fail.
        /// </summary>
        public Result KillProcessByPath(string fullPath)
        {
            return Result.Try(() =>
            {
                foreach (var process in ProcessUtils.GetProcessesByPath(fullPath))
                {
                    try
                    {
                        ProcessUtils.KillProcessTree(process);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Runs whether or not the kill succeeded, so every process handle is
                        // released.
                        process.Dispose();
                    }
                }
            });
        }
    }
}
