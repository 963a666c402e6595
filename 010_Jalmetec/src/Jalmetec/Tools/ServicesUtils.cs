/*
 * Wraps Windows service queries and changes so that callers get a CSharpFunctionalExtensions
 * Result instead of an exception. Most helpers catch any exception, log it through Serilog and
 * return a failure carrying the exception message, while the running check lets exceptions
 * through. Start mode changes bypass ServiceController and use the advapi32 service control
 * manager API. That path opens a manager handle, then a service handle from it, then changes the
 * config, and closes both handles in a finally block.
 */
using System;
using System.Configuration.Install;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using CSharpFunctionalExtensions;
using Serilog;

namespace Jalmetec.Tools
{
    public static class ServicesUtils
    {
        #region Native imports

        /// <summary>
        /// Access rights for OpenSCManager and OpenService; the two service rights are ORed
        /// together when the service is opened.
        /// </summary>
        private const uint SC_MANAGER_CONNECT = 0x0001;
        private const uint SERVICE_QUERY_CONFIG = 0x0001;
        private const uint SERVICE_CHANGE_CONFIG = 0x0002;
        /// <summary>
        /// Passed to ChangeServiceConfig for service type and error control so that those settings
        /// stay as they are and only the start type changes.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xffffffff;

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a call failed.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManager", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenService", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

        /// <summary>
        /// Null strings and a null dependency array leave the matching settings unchanged.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ChangeServiceConfig(
            IntPtr hService,
            uint nServiceType,
            uint nStartType,
            uint nErrorControl,
            string lpBinaryPathName,
            string lpLoadOrderGroup,
            IntPtr lpdwTagId,
            [In] char[] lpDependencies,
            string lpServiceStartName,
            string lpPassword,
            string lpDisplayName);

        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
        private static extern int CloseServiceHandle(IntPtr hSCObject);

        #endregion

        /// <summary>
        /// The name is read before StartType so the log entry can name the service; if reading the
        /// name itself throws, the entry shows an empty name.
        /// </summary>
        public static Result<bool> TryCheckIfDisabled(this ServiceController sc)
        {
            var serviceName = "";
            try
            {
                serviceName = sc.ServiceName;
                return Result.Success(sc.StartType == ServiceStartMode.Disabled);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while checking {serviceName} service status", serviceName);
                return Result.Failure<bool>(ex.Message);
            }
        }

        /// <summary>
        /// Enumerates every installed service on each call and compares names ordinal and
        /// case-insensitively, so "spooler" matches "Spooler".
        /// </summary>
        public static Result<bool> TryCheckIfExists(string serviceName)
        {
            try
            {
                return Result.Success(ServiceController.GetServices().Any(sc =>
                    string.Equals(sc.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase)));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while checking if {serviceName} exists", serviceName);
                return Result.Failure<bool>(ex.Message);
            }
        }

        /// <summary>
        /// Has no try/catch, so an exception from reading Status reaches the caller instead of
        /// becoming a failure.
        /// </summary>
        public static Result<bool> TryCheckIfRunning(this ServiceController sc)
        {
            return Result.Success(sc.Status == ServiceControllerStatus.Running);
        }

        /// <summary>
        /// Start only requests the start, and WaitForStatus blocks until Running; if the timeout
        /// passes first, its timeout exception becomes a failure. Starting an already running
        /// service also throws and fails.
        /// </summary>
        public static Result TryStart(this ServiceController sc, TimeSpan timeout)
        {
            var serviceName = "";
            try
            {
                serviceName = sc.ServiceName;
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                return Result.Success();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while trying to start service {serviceName}", serviceName);
                return Result.Failure(ex.Message);
            }
        }

        /// <summary>
        /// The context must be assigned before Uninstall, because the installer writes its progress
        /// to the given log file through it; null is passed as the saved install state.
        /// </summary>
        public static Result TryUninstallService(string serviceName, string logFilePath)
        {
            try
            {
                var installer = new ServiceInstaller();
                var installContext = new InstallContext(logFilePath, null);
                installer.Context = installContext;
                installer.ServiceName = serviceName;
                installer.Uninstall(null);

                return Result.Success();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while uninstalling {serviceName} service", serviceName);
                return Result.Failure(ex.Message);
            }
        }

        /// <summary>
        /// The ServiceStartMode value is cast straight to the Win32 start type, whose numbers it
        /// shares, so Disabled passes 4.
        /// </summary>
        public static Result TryChangeStartMode(string serviceName, ServiceStartMode startMode)
        {
            var scmHandle = IntPtr.Zero;
            var schService = IntPtr.Zero;

            try
            {
                // Empty or whitespace names are rejected as well as null; the exception is caught
                // below and returned as a failure.
                if (string.IsNullOrWhiteSpace(serviceName))
                    throw new ArgumentNullException(nameof(serviceName));

                scmHandle = OpenSCManager(null, null, SC_MANAGER_CONNECT);
                if (scmHandle == IntPtr.Zero)
                    throw new Exception("Failed to obtain a handle to the service control manager database");

                schService = OpenService(
                    scmHandle,
                    serviceName,
                    SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);
                if (schService == IntPtr.Zero)
                    throw new Exception($"Failed to obtain a handle to service \"{serviceName}\"");

                // Do the change
                if (!ChangeServiceConfig(
                    schService,
                    SERVICE_NO_CHANGE,
                    (uint) startMode,
                    SERVICE_NO_CHANGE,
                    null,
                    null,
                    IntPtr.Zero,
                    null,
                    null,
                    null,
                    null))
                {
                    // Read immediately after the failed call, before another native call can
                    // overwrite the last error code.
                    var errorValue = Marshal.GetLastWin32Error().ToString();
                    throw new Exception(
                        $"Failed to update service configuration for service \"{serviceName}\". ChangeServiceConfig returned error {errorValue}");
                }

                return Result.Success();
            }
            catch (Exception ex)
            {
                // The service name appears only through the exception message, which the thrown
                // exceptions above include.
                Log.Error(ex, "Error while trying to change service start type");
                return Result.Failure(ex.Message);
            }
            finally
            {
                // Each handle is closed in its own try so that a failure on one does not skip the
                // other; a handle still equal to Zero was never opened and is skipped.
                try
                {
                    if (scmHandle != IntPtr.Zero)
                        CloseServiceHandle(scmHandle);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error closing service control manager handle");
                }

                try
                {
                    if (schService != IntPtr.Zero)
                        CloseServiceHandle(schService);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error closing service handle");
                }
            }
        }
    }
}
