/*
 * Instance wrapper over the static ProcessUtils helpers. Each ExecuteHiddenApp overload forwards
 * its arguments unchanged, and IsProcessRunning looks up running processes by name and reports the
 * answer through a Result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools;

namespace Jalmetec.Service.Services
{
    public class ProcessService : IProcessService
    {
        public ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, bool includeErrorToOutput = false, Dictionary<string, string> envVariables = null)
        {
            return ProcessUtils.ExecuteHiddenApp(timeout, filePath, arguments, includeErrorToOutput, envVariables);
        }

        public ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null)
        {
            return ProcessUtils.ExecuteHiddenApp(timeout, filePath, arguments, outputAction, errorAction, envVariables);
        }

        public ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, string workingDirectory, Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null)
        {
            return ProcessUtils.ExecuteHiddenApp(timeout, filePath, arguments, workingDirectory, outputAction, errorAction, envVariables);
        }

        public Result<bool> IsProcessRunning(string processName)
        {
            // GetProcessesByName matches the process name without its file extension, for example
            // "notepad" rather than "notepad.exe". Any() is true when at least one match exists.
            // The lookup runs inside ResultExt.Try, which is also given false and the method name
            // as arguments.
            return ResultExt.Try(() => Process.GetProcessesByName(processName).Any(), false, nameof(IsProcessRunning));
        }
    }
}
