/*
 * Stops and removes a Windows service and kills its runner processes, all found through the
 * product name given to the constructor. Stop first asks the service to stop through
 * ServiceController and falls back to running sc.exe stop if that times out. It then kills every
 * process named productName + ".App.Runner", pausing five seconds after each of the two steps.
 * Remove runs sc.exe delete through ProcessExecuter and only logs the outcome.
 */
using ZenveVia.Common.Tools;
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace Jalmetec.Uninstaller
{
	using ZenveVia.Common.Tools.Logging;

	public class StoppingAppHelper
	{
		private readonly ICustomLogger logger;
		private readonly string productName;
		private readonly ProcessExecuter processExecuter;

		public StoppingAppHelper(ICustomLogger logger, string productName)
		{
			this.logger = logger;
			this.productName = productName;
			processExecuter = new ProcessExecuter(logger);
		}

		public void Stop()
		{
			StopService();
			// Fixed waits, so Stop always takes at least ten seconds, even when nothing was
			// running.
			Thread.Sleep(5000);
			StopApp();
			Thread.Sleep(5000);
		}

		public void Remove()
		{
			// sc.exe runs hidden from the temp folder with a ten-minute limit. A failure, timeout
			// or exception comes back as false and is only logged.
			if (!processExecuter.SafeExecuteHiddenApp(TimeSpan.FromMinutes(10), "sc.exe", "delete \"" + productName + "\"",
				Path.GetTempPath(), out var output))
			{
				logger.Information("Error running 'sc.exe delete " + productName + "'. " + output);
			}
			else
			{
				logger.Information("The service is removed by sc.exe.");
			}
		}

		private void StopApp()
		{
			try
			{
				// GetProcessesByName takes the name without ".exe". For example, productName
				// "Jalmetec" matches processes named "Jalmetec.App.Runner", and the array is empty
				// when none run.
				var processes = Process.GetProcessesByName(productName + ".App.Runner");
				foreach (var process in processes)
				{
					// A failed Kill is logged, and the remaining processes are still killed.
					try
					{
						process.Kill();
					}
					catch (Exception e)
					{
						logger.Error(e, "Error stopping Jalmetec.App.Runner.");
					}
				}
			}
			catch (Exception e)
			{
				logger.Error(e, "Error stopping Jalmetec.App.Runner.");
			}
		}

		private void StopService()
		{
			try
			{
				// Only a timeout falls back to sc.exe stop; a service that is not installed is only
				// logged, and other exceptions reach the caller of Stop.
				using (var sc = new ServiceController(productName))
				{
					// Stop is only sent from these two states, but every state still waits for
					// Stopped. A Paused service therefore waits the full five minutes, times out
					// and falls through to sc.exe stop.
					if (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.StartPending)
					{
						sc.Stop();
					}

					// WaitForStatus throws the ServiceProcess TimeoutException after five minutes,
					// which the first catch handles.
					sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(5));
					logger.Information("The service is stopped by ServiceController.");
				}
			}
			catch (System.ServiceProcess.TimeoutException timeoutException)
			{
				logger.Error(timeoutException, "The service is not stopped by timeout.");

				if (!processExecuter.SafeExecuteHiddenApp(TimeSpan.FromMinutes(10), "sc.exe", "stop \"" + productName + "\"",
					Path.GetTempPath(), out var output))
				{
					logger.Information("Error running 'sc.exe stop " + productName + "'. " + output);
				}
				else
				{
					logger.Information("The service is stopped by sc.exe.");
				}
			}
			catch (InvalidOperationException invalidOperationException)
			{
				// Reading Status for a service name that does not exist throws
				// InvalidOperationException, so reaching here means there was nothing to stop.
				logger.Information("The service is not stopped, it is not installed. " + invalidOperationException.Message);
			}
		}
	}
}
