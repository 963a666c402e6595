/*
 * Runs a console program with no window, collects its standard output into a string, and logs each
 * standard error line as information. ExecuteHiddenApp waits for exit and for both streams' end
 * markers, each within the timeout, and kills the process if any wait fails. SafeExecuteHiddenApp
 * turns any exception, such as a missing executable, into false plus an error log entry. The exit
 * code is never checked, so true means the program finished in time, not that it succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZenveVia.Common.Tools
{
	using ZenveVia.Common.Tools.Logging;

	public class ProcessExecuter
	{
		private readonly ICustomLogger logger;

		public ProcessExecuter(ICustomLogger logger)
		{
			this.logger = logger;
		}

		public bool SafeExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
			string workingDirectory, out string output)
		{
			try
			{
				return ExecuteHiddenApp(timeout, filePath, arguments, workingDirectory, out output);
			}
			catch (Exception e)
			{
				output = string.Empty;
				logger.Error(e, "Error running " + filePath + " " + arguments);
				return false;
			}
		}

		public bool ExecuteHiddenApp(TimeSpan timeout, string filePath, string arguments,
			string workingDirectory, out string output)
		{
			using (var outputWaitHandle = new AutoResetEvent(false))
			using (var errorWaitHandle = new AutoResetEvent(false))
			using (var process = CreateHiddenProcess(filePath, arguments, workingDirectory))
			{
				// Redirection requires UseShellExecute false, which CreateHiddenProcess sets.
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				var outputBuilder = new System.Text.StringBuilder();

				process.OutputDataReceived += (sender, args) =>
				{
					try
					{
						// A null Data marks the end of the stream, and the main thread waits on
						// that signal before reading outputBuilder.
						if (args.Data == null)
						{
							outputWaitHandle.Set();
						}
						else
						{
							outputBuilder.AppendLine(args.Data);
						}
					}
					catch (Exception e)
					{
						logger.Error(e, "Output string received.");
					}
				};

				process.ErrorDataReceived += (sender, args) =>
				{
					try
					{
						if (args.Data == null)
						{
							errorWaitHandle.Set();
						}
						else
						{
							logger.Information(Path.GetFileName(filePath) + " (error): " + args.Data);
						}
					}
					catch (Exception e)
					{
						logger.Error(e, "Error string received.");
					}
				};

				// Handlers are attached before Start and the asynchronous reads begin after it, so
				// no line is missed and BeginOutputReadLine has a running process.
				process.Start();
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();

				// Each wait gets the full timeout, so with ten minutes the worst case is about
				// thirty minutes. The waits short-circuit, so an exit timeout skips the stream
				// waits.
				if (process.WaitForExit((int) timeout.TotalMilliseconds)
				    && outputWaitHandle.WaitOne(timeout)
				    && errorWaitHandle.WaitOne(timeout))
				{
					output = outputBuilder.ToString();
					return true;
				}
				else
				{
					// Any collected output is dropped on failure.
					if (!process.HasExited)
					{
						process.Kill();
					}

					output = string.Empty;
					return false;
				}
			}
		}

		/// <summary>
		/// No shell, no window and no error dialog, so nothing appears to the user.
		/// </summary>
		private static Process CreateHiddenProcess(string filePath, string arguments, string workingDirectory) =>
			new Process
			{
				StartInfo =
				{
					FileName = filePath,
					Arguments = arguments,
					WorkingDirectory = workingDirectory,
					UseShellExecute = false,
					WindowStyle = ProcessWindowStyle.Hidden,
					ErrorDialog = false,
					CreateNoWindow = true
				}
			};
	}
}
