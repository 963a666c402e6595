using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using Serilog;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Runs programs without a window. The ExecuteHiddenApp forms wait up to the timeout and kill
    /// the process tree when it passes; StartHiddenApp returns the running process.
    /// </summary>
    public static class ProcessUtils
    {
        /// <summary>
        /// Output lines, and error lines when IncludeErrorToOutput is set, are collected into the
        /// result until OutputSizeLimit characters are kept (no limit when it is null or 0).
        /// </summary>
        public static ProcessResult ExecuteHiddenApp(ExecuteHiddenAppInfo info)
        {
            var output = new ProcessOutput();
            var charactersLeft = info.OutputSizeLimit > 0 ? info.OutputSizeLimit.Value : int.MaxValue;

            void Add(string line, bool isError)
            {
                lock (output)
                {
                    if (line.Length > charactersLeft)
                    {
                        charactersLeft = 0;
                        return;
                    }

                    charactersLeft -= line.Length;
                    output.Entries.Add(new ProcessOutputEntry(line, isError));
                }
            }

            var exitCode = Execute(info.Timeout, info.FilePath, info.Arguments, info.WorkingDirectory,
                line => Add(line, false),
                line =>
                {
                    if (info.IncludeErrorToOutput)
                        Add(line, true);
                },
                info.Environment, output);

            return new ProcessResult(exitCode, output);
        }

        public static ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
            bool includeErrorToOutput = false, Dictionary<string, string> envVariables = null)
        {
            return ExecuteHiddenApp(new ExecuteHiddenAppInfo(filePath)
            {
                Arguments = arguments,
                Timeout = timeout,
                IncludeErrorToOutput = includeErrorToOutput,
                Environment = envVariables
            });
        }

        /// <summary>
        /// Output and error lines go to the callbacks as they arrive instead of into the result.
        /// </summary>
        public static ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
            Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables = null)
        {
            return ExecuteHiddenApp(timeout, filePath, arguments, null, outputAction, errorAction, envVariables);
        }

        public static ProcessResult ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
            string workingDirectory, Action<string> outputAction, Action<string> errorAction,
            Dictionary<string, string> envVariables = null)
        {
            var output = new ProcessOutput();
            var exitCode = Execute(timeout, filePath, arguments, workingDirectory, outputAction, errorAction,
                envVariables, output);
            return new ProcessResult(exitCode, output);
        }

        /// <summary>
        /// A stream is redirected only when its callback is given, so an unread pipe never blocks the
        /// process. The caller owns the returned process.
        /// </summary>
        public static Process StartHiddenApp(string filePath, string arguments, string workingDirectory,
            Action<string> outputAction = null, Action<string> errorAction = null,
            Dictionary<string, string> envVariables = null)
        {
            var startInfo = new ProcessStartInfo(filePath, arguments ?? "")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = outputAction != null,
                RedirectStandardError = errorAction != null
            };

            if (!string.IsNullOrEmpty(workingDirectory))
                startInfo.WorkingDirectory = workingDirectory;

            foreach (var variable in envVariables ?? new Dictionary<string, string>())
                startInfo.EnvironmentVariables[variable.Key] = variable.Value;

            var process = new Process { StartInfo = startInfo };
            if (outputAction != null)
                process.OutputDataReceived += (_, e) => { if (e.Data != null) outputAction(e.Data); };
            if (errorAction != null)
                process.ErrorDataReceived += (_, e) => { if (e.Data != null) errorAction(e.Data); };

            process.Start();

            if (outputAction != null)
                process.BeginOutputReadLine();
            if (errorAction != null)
                process.BeginErrorReadLine();

            return process;
        }

        /// <summary>
        /// Processes named like the file whose main module is that file; every other process looked
        /// at is disposed here.
        /// </summary>
        public static IEnumerable<Process> GetProcessesByPath(string fullPath)
        {
            var result = new List<Process>();
            foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fullPath)))
            {
                try
                {
                    if (FileUtils.PathStringsEqual(process.MainModule?.FileName, fullPath))
                    {
                        result.Add(process);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(ex, "Can't read the path of process {processId}", process.Id);
                }

                process.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Kills the children first (found through WMI), then the process itself.
        /// </summary>
        public static void KillProcessTree(this Process process)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(
                           $"Select ProcessID From Win32_Process Where ParentProcessID={process.Id}"))
                {
                    foreach (var child in searcher.Get().Cast<ManagementObject>())
                    {
                        try
                        {
                            using (var childProcess = Process.GetProcessById(Convert.ToInt32(child["ProcessID"])))
                                childProcess.KillProcessTree();
                        }
                        catch (ArgumentException)
                        {
                            // the child has ended meanwhile
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Can't list the child processes of {processId}", process.Id);
            }

            if (!process.HasExited)
                process.Kill();
        }

        /// <summary>
        /// Returns the exit code, or null when the timeout passed (the tree is then killed) or the
        /// start failed (its message is then added to output as an error line).
        /// </summary>
        private static int? Execute(TimeSpan timeout, string filePath, string arguments, string workingDirectory,
            Action<string> outputAction, Action<string> errorAction, Dictionary<string, string> envVariables,
            ProcessOutput output)
        {
            Process process;
            try
            {
                process = StartHiddenApp(filePath, arguments, workingDirectory,
                    outputAction ?? (_ => { }), errorAction ?? (_ => { }), envVariables);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Can't start {filePath}", filePath);
                output.Entries.Add(new ProcessOutputEntry(ex.Message, true));
                return null;
            }

            using (process)
            {
                if (!process.WaitForExit((int)Math.Min(timeout.TotalMilliseconds, int.MaxValue)))
                {
                    Log.Warning("{filePath} did not end within {timeout}, killing it", filePath, timeout);
                    try
                    {
                        process.KillProcessTree();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Can't kill {filePath}", filePath);
                    }

                    return null;
                }

                // The parameterless wait also lets the asynchronous readers deliver the last lines.
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
