/*
 * Stops and removes a Windows service named after the product, and kills its companion app
 * processes. Stop first asks ServiceController to stop the service and waits up to five minutes,
 * using sc.exe stop if that times out. It then kills every process named "<product>.App.Runner",
 * pausing five seconds after each phase. Remove runs sc.exe delete with a ten-minute limit. All
 * failures are logged rather than thrown, so callers get no signal of success.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;

namespace Jalmetec.Uninstaller
{
    public class StoppingAppHelper
    {
        private readonly ICustomLogger logger;
        private readonly string productName;

        /// <summary>
        /// Shares the same logger, so sc.exe failures appear in the same log.
        /// </summary>
        private readonly ProcessExecuter processExecuter;

        public StoppingAppHelper(ICustomLogger logger, string productName)
        {
            this.logger = logger;
            this.productName = productName;
            this.processExecuter = new ProcessExecuter(logger);
        }

        /// <summary>
        ///     Stops the service and the app.
        /// </summary>
        public void Stop()
        {
            this.StopService();
            
            // Using sleep to make sure the previous app was killed 
            Thread.Sleep(5000);

            this.StopApp();
            
            // Using sleep to make sure the previous app was killed 
            Thread.Sleep(5000);
        }

        /// <summary>
        ///     Removes the service.
        /// </summary>
        public void Remove()
        {
            // The temp directory serves as the working directory. When the call reports failure,
            // its error output is logged and the method returns quietly.
            if (!this.processExecuter.SafeExecuteHiddenApp(TimeSpan.FromMinutes(10), "sc.exe", $"delete {this.productName}",
                System.IO.Path.GetTempPath(), out var stdError))
            {
                this.logger.Information($"Error running 'sc.exe delete {this.productName}'. {stdError}");
                return;
            }

            this.logger.Information("The service is removed by sc.exe.");
        }

        private void StopApp()
        {
            try
            {
                // Jalmetec.App.Runner is the process name for the Jalmetec.App
                foreach (var process in Process.GetProcessesByName($"{this.productName}.App.Runner"))
                {
                    // The inner try keeps one failed kill from skipping the remaining processes.
                    // The outer try covers failures while listing the processes.
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception ex)
                    {
                        this.logger.Error(ex, "Error stopping Jalmetec.App.Runner.");
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Error stopping Jalmetec.App.Runner.");
            }
        }

        private void StopService()
        {
            try
            {
                using (var serviceController = new ServiceController(this.productName))
                {
                    // Stop is only requested from Running or StartPending. In other states, such
                    // as StopPending, the wait below still runs until the service reaches Stopped.
                    if (serviceController.Status == ServiceControllerStatus.Running ||
                        serviceController.Status == ServiceControllerStatus.StartPending)
                    {
                        serviceController.Stop();
                    }

                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(5));
                    this.logger.Information("The service is stopped by ServiceController.");
                }
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                this.logger.Error(ex, "The service is not stopped by timeout.");

                if (!this.processExecuter.SafeExecuteHiddenApp(TimeSpan.FromMinutes(10), "sc.exe", $"stop {this.productName}",
                    System.IO.Path.GetTempPath(), out var stdError))
                {
                    this.logger.Information($"Error running 'sc.exe stop {this.productName}'. {stdError}");
                }
                else
                {
                    this.logger.Information("The service is stopped by sc.exe.");
                }
            }
            catch (InvalidOperationException ex)
            {
                this.logger.Information($"The service is not stopped, it is not installed. {ex.Message}");
            }
        }
    }
}
