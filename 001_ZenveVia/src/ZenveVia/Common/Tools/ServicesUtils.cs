/*
 * Wraps Windows service checks and control in Result values. Each public method logs an exception
 * and returns it as a failed Result with the exception message, except the running check, which
 * lets exceptions escape. Status, existence, start and stop go through ServiceController, and
 * uninstall goes through ServiceInstaller. Start-mode changes use advapi32 calls that open the
 * service control manager, open the service, change its configuration and then close both handles.
 * No state is kept between calls; each method acts only on the service it is given by name or
 * controller.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using CSharpFunctionalExtensions;
using UrlCombineLib;

namespace ZenveVia.Common.Tools
{
    using System;

    public static class ServicesUtils
    {
        /// <summary>
        /// These are access rights passed to OpenSCManager and OpenService; SERVICE_NO_CHANGE tells
        /// ChangeServiceConfig to keep a numeric setting as it is.
        /// </summary>
        private const UInt32 SC_MANAGER_CONNECT = 0x0001;
        private const uint SERVICE_QUERY_CONFIG = 0x00000001;
        private const uint SERVICE_CHANGE_CONFIG = 0x00000002;
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;

        /// <summary>
        /// SetLastError on these imports lets Marshal.GetLastWin32Error read the failure code after
        /// a call returns false or a zero handle.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManager", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenService", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenService(
            IntPtr hSCManager,
            string lpServiceName,
            uint dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern Boolean ChangeServiceConfig(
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

        [DllImport("advapi32.dll")]
        private static extern Int32 CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// Reading StartType queries the service configuration. serviceName starts empty so the log
        /// line still has a value if reading the name throws.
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
                Serilog.Log.Error(ex, messageTemplate: "Error while checking {serviceName} service status", serviceName);
                return Result.Failure<bool>(ex.Message);
            }
        }

        /// <summary>
        /// Names are compared case-insensitively against every installed service, so names that
        /// differ only in case still match; an empty service list gives Success(false).
        /// </summary>
        public static Result<bool> TryCheckIfExists(string serviceName)
        {
            try
            {
                return Result.Success(ServiceController.GetServices().Any(sc => string.Equals(sc.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase)));
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, messageTemplate: "Error while checking if {serviceName} exists", serviceName);
                return Result.Failure<bool>(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other members this has no try/catch, so an error reading Status escapes as an
        /// exception instead of a failed Result.
        /// </summary>
        public static Result<bool> TryCheckIfRunning(this ServiceController sc)
        {
            return Result.Success(sc.Status == ServiceControllerStatus.Running);
        }

        public static Result TryStart(this ServiceController sc, TimeSpan timeout)
        {
            var serviceName = "";

            try
            {
                serviceName = sc.ServiceName;
                // A service that is already running or starting is not started again, since Start
                // on it would throw; either way the call then waits for Running.
                if (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.StartPending)
                {
                    Serilog.Log.Debug(messageTemplate: "Service {serviceName} is going to start", serviceName);
                    sc.Start();
                }

                Serilog.Log.Debug(messageTemplate: "Service {serviceName} is starting", serviceName);
                // WaitForStatus throws a timeout exception when Running is not reached within
                // timeout, and the catch below turns that into a failed Result.
                sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                Serilog.Log.Debug(messageTemplate: "Service {serviceName} started", serviceName);
                return Result.Success();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error while trying to start service {serviceName}", serviceName);
                return Result.Failure(ex.Message);
            }
        }

        public static Result TryStop(this ServiceController sc, TimeSpan timeout)
        {
            var serviceName = "";

            try
            {
                serviceName = sc.ServiceName;
                // Stop is issued only when the service is neither stopped nor stopping, and the
                // wait for Stopped always follows, the same pattern as TryStart.
                if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                {
                    Serilog.Log.Debug(messageTemplate: "Service {serviceName} is going to stop", serviceName);
                    sc.Stop();
                }

                Serilog.Log.Debug(messageTemplate: "Service {serviceName} is stopping", serviceName);
                sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                Serilog.Log.Debug(messageTemplate: "Service {serviceName} stopped", serviceName);
                return Result.Success();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error while trying to stop service {serviceName}", serviceName);
                return Result.Failure(ex.Message);
            }
        }

        /// <summary>
        /// Uninstall with a null saved state removes the named service; logFilePath goes to the
        /// InstallContext, which gets no command-line parameters.
        /// </summary>
        public static Result TryUninstallService(string serviceName, string logFilePath)
        {
            try
            {
                var servInstaller = new ServiceInstaller();
                var context = new System.Configuration.Install.InstallContext(logFilePath, null);
                servInstaller.Context = context;
                servInstaller.ServiceName = serviceName;
                servInstaller.Uninstall(null);
                return Result.Success();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error while uninstalling {serviceName} service", serviceName);
                return Result.Failure(ex.Message);
            }
        }

        public static Result TryChangeStartMode(string serviceName, ServiceStartMode startMode)
        {
            IntPtr scmanHandle = IntPtr.Zero;
            IntPtr svcHandle = IntPtr.Zero;

            try
            {
                // Empty or whitespace names are rejected before any handle is opened; the thrown
                // exception is caught below and returned as a failure.
                if (serviceName.IsNullOrWhiteSpace())
                {
                    throw new ArgumentNullException("serviceName");
                }

                // Null machine and database names open the local machine's active database with
                // connect rights only, which is enough to open a service.
                scmanHandle = OpenSCManager(null, null, SC_MANAGER_CONNECT);
                if (scmanHandle == IntPtr.Zero)
                {
                    throw new Exception("Failed to obtain a handle to the service control manager database");
                }

                // Both query and change rights are requested, because ChangeServiceConfig needs
                // change rights on this handle.
                svcHandle = OpenService(scmanHandle, serviceName, SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);
                if (svcHandle == IntPtr.Zero)
                {
                    throw new Exception("Failed to obtain a handle to service \"" + serviceName + "\"");
                }

                // Only the start type changes: the enum's integer value is passed as the Win32
                // start type (Disabled is 4). SERVICE_NO_CHANGE and the null arguments keep the
                // service type, error control, path, group, tag, dependencies, account, password
                // and display name.
                if (!ChangeServiceConfig(svcHandle, SERVICE_NO_CHANGE, (uint)startMode, SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, null, null, null))
                {
                    // The error code is read at once, before later calls can overwrite the
                    // thread's last Win32 error.
                    string err = Marshal.GetLastWin32Error().ToString();
                    throw new Exception("Failed to update service configuration for service \"" + serviceName + "\". ChangeServiceConfig returned error " + err);
                }

                return Result.Success();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error while trying to change service start type");
                return Result.Failure(ex.Message);
            }
            finally
            {
                // Each handle is closed in its own try, so a failure closing one still lets the
                // other close; a zero handle means it was never opened.
                try
                {
                    if (scmanHandle != IntPtr.Zero)
                    {
                        CloseServiceHandle(scmanHandle);
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error closing service control manager handle");
                }

                try
                {
                    if (svcHandle != IntPtr.Zero)
                    {
                        CloseServiceHandle(svcHandle);
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error closing service handle");
                }
            }
        }
    }
}
