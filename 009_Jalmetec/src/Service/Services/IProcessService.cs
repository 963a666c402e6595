/*
 * Declares the process-launching contract. Three overloads run an executable hidden with a timeout
 * and differ in whether output is collected (optionally with stderr) or streamed to callbacks, and
 * in the working directory. A fourth method checks whether a named process is running.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools;

namespace Jalmetec.Service.Services
{
    public interface IProcessService
    {
        ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, bool includeErrorToOutput = false, Dictionary<string, string> envVariables = null);

        ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null);

        ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments, string workingDirectory, Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null);

        Result<bool> IsProcessRunning(string processName);
    }
}
