using System;
using System.Collections.Generic;
using System.Diagnostics;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public interface IProcessService
    {
        ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
            bool includeErrorToOutput = false, Dictionary<string, string> envVariables = null);

        ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
            Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null);

        ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, string workingDirectory,
            Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null);

        Process StartHiddenApp(string filePath, string arguments, string workingDirectory,
            Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null);

        Result<bool> IsProcessRunning(string processName);
        Result<bool> IsProcessRunningByPath(string fullPath);
        Result KillProcessByPath(string fullPath);
    }
}
