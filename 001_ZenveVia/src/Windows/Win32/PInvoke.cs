/*
 * Wraps the Windows service control manager functions from advapi32, pairing each native import
 * with an overload that takes .NET strings and SafeHandle objects. The overloads pin strings, hold
 * a reference on the incoming SafeHandle for the length of the native call, and return any new
 * native handle inside a CloseServiceHandleSafeHandle. A caller opens the manager first, then
 * opens a service through that manager handle, and then configures, queries, controls or deletes
 * it. Every import sets SetLastError, so after a false or invalid result the error code can be
 * read with Marshal.GetLastWin32Error.
 */
namespace Windows.Win32
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using global::Windows.Win32.Foundation;
    using global::Windows.Win32.System.Services;

    /// <summary>
    /// The three constants belong to different fields. SC_MANAGER_CONNECT is an access mask for
    /// dwDesiredAccess in OpenSCManager. SERVICE_CONTROL_STOP is a control code for dwControl in
    /// ControlService. SERVICE_ACCEPT_STOP is a bit in a service's accepted-controls mask. The last
    /// two share the value 1 but cannot be swapped for each other, because each is read in its own
    /// field.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal static class PInvoke
    {
        /// <summary>
        ///   <para>The service has received a stop request.</para>
        /// </summary>
        // SERVICE_CONTROL_STOP
        internal const uint SERVICE_CONTROL_STOP = 0x00000001;
        
        /// <summary>
        ///   <para>The service can be stopped.</para>
        /// </summary>
        internal const uint SERVICE_ACCEPT_STOP = 0x00000001;
        
        /// <summary>
        ///   <para>Required to connect to the service control manager.</para>
        /// </summary>
        // 0x00000001
        internal const uint SC_MANAGER_CONNECT = 0x00000001;
        
        
        /// <summary>
        ///   <para>Closes a handle to a service control manager or service object.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-closeservicehandle
        [DllImport("ADVAPI32.dll", EntryPoint = "CloseServiceHandle", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.BOOL CloseServiceHandle(global::Windows.Win32.System.Services.SC_HANDLE hSCObject);

        /// <summary>
        ///   <para>Establishes a connection to the service control manager on the specified computer and opens the specified service control manager database.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-openscmanagerw
        [DllImport("ADVAPI32.dll", EntryPoint = "OpenSCManagerW", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.System.Services.SC_HANDLE OpenSCManager(global::Windows.Win32.Foundation.PCWSTR lpMachineName, global::Windows.Win32.Foundation.PCWSTR lpDatabaseName, uint dwDesiredAccess);

        /// <summary>
        ///   <para>Establishes a connection to the service control manager on the specified computer and opens the specified service control manager database.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-openscmanagerw
        internal static unsafe CloseServiceHandleSafeHandle OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess)
        {
            // Both strings are pinned for the duration of the native call, and a null string pins
            // to a null pointer, which the native function reads as the local machine or the
            // default database.
            fixed (char* pDatabaseName = lpDatabaseName)
            fixed (char* pMachineName = lpMachineName)
            {
                // A failed open returns a zero handle, and the wrapper is still built, with
                // IsInvalid then reporting true; callers must check IsInvalid rather than null.
                // The wrapper owns the handle, so disposing it closes the connection.
                return new CloseServiceHandleSafeHandle(
                    (nint)OpenSCManager((PCWSTR)pMachineName, (PCWSTR)pDatabaseName, dwDesiredAccess), 
                    true);
            }
        }
        
        /// <summary>
        ///   <para>Opens an existing service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-openservicew
        [DllImport("ADVAPI32.dll", EntryPoint = "OpenServiceW", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.System.Services.SC_HANDLE OpenService(global::Windows.Win32.System.Services.SC_HANDLE hSCManager, global::Windows.Win32.Foundation.PCWSTR lpServiceName, uint dwDesiredAccess);

        /// <summary>
        ///   <para>Opens an existing service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-openservicew
        internal static unsafe CloseServiceHandleSafeHandle OpenService(SafeHandle hSCManager, string lpServiceName, uint dwDesiredAccess)
        {
            // Records whether DangerousAddRef actually took a reference, so that the finally block
            // releases only what was taken; when the argument is null or already closed, nothing
            // is released.
            bool hSCManager_addref = false;
            try
            {
                // A null service name pins to a null pointer and is passed through as it is.
                fixed (char* pServiceName = lpServiceName)
                {
                    SC_HANDLE __hSCManager = default;
                    // The null check runs after pinning and inside the try, so the
                    // ArgumentNullException leaves the flag false and the finally block does
                    // nothing.
                    if (hSCManager is not null)
                    {
                        // The added reference keeps the manager handle from being closed by
                        // another thread or by the finalizer while the native call uses its raw
                        // value; DangerousAddRef throws ObjectDisposedException if the handle is
                        // already closed.
                        hSCManager.DangerousAddRef(ref hSCManager_addref);
                        __hSCManager = (SC_HANDLE)hSCManager.DangerousGetHandle();
                    }
                    else
                    {
                        throw new ArgumentNullException(nameof(hSCManager));
                    }
                    // The returned wrapper owns the new service handle, separately from the
                    // manager handle, which can be disposed first without affecting it; a failed
                    // open again yields a wrapper whose IsInvalid is true.
                    return new CloseServiceHandleSafeHandle(
                        (nint)OpenService(__hSCManager, (PCWSTR)pServiceName, dwDesiredAccess), 
                        true);
                }
            }
            finally
            {
                // Balances the reference taken above on every path, including when the native call
                // or the wrapper constructor throws.
                if (hSCManager_addref)
                    hSCManager.DangerousRelease();
            }
        }
        
        /// <summary>
        ///   <para>Changes the configuration parameters of a service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-changeserviceconfigw
        [DllImport("ADVAPI32.dll", EntryPoint = "ChangeServiceConfigW", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL ChangeServiceConfig(global::Windows.Win32.System.Services.SC_HANDLE hService, global::Windows.Win32.System.Services.ENUM_SERVICE_TYPE dwServiceType, global::Windows.Win32.System.Services.SERVICE_START_TYPE dwStartType, global::Windows.Win32.System.Services.SERVICE_ERROR dwErrorControl, global::Windows.Win32.Foundation.PCWSTR lpBinaryPathName, global::Windows.Win32.Foundation.PCWSTR lpLoadOrderGroup, [global::System.Runtime.InteropServices.Optional] uint* lpdwTagId, global::Windows.Win32.Foundation.PCWSTR lpDependencies, global::Windows.Win32.Foundation.PCWSTR lpServiceStartName, global::Windows.Win32.Foundation.PCWSTR lpPassword, global::Windows.Win32.Foundation.PCWSTR lpDisplayName);

        /// <summary>
        ///   <para>Changes the configuration parameters of a service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-changeserviceconfigw
        internal static unsafe Windows.Win32.Foundation.BOOL ChangeServiceConfig(SafeHandle hService, ENUM_SERVICE_TYPE dwServiceType, SERVICE_START_TYPE dwStartType, SERVICE_ERROR dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, uint* lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName)
        {
            // Follows the same reference-holding pattern as OpenService, with six strings to pin
            // instead of one.
            bool hService_addref = false;
            try
            {
                // All six strings stay pinned together until the native call returns. Each null
                // string becomes a null pointer, which the native function takes as leaving that
                // setting unchanged. lpdwTagId is already a raw pointer, so keeping its target
                // fixed is the caller's job.
                fixed (char* pDisplayName = lpDisplayName)
                fixed (char* pPassword = lpPassword)
                fixed (char* pServiceStartName = lpServiceStartName)
                fixed (char* pDependencies = lpDependencies)
                fixed (char* pLoadOrderGroup = lpLoadOrderGroup)
                fixed (char* pBinaryPathName = lpBinaryPathName)
                {
                    SC_HANDLE __hService = default;
                    if (hService is not null)
                    {
                        // Holding the reference stops the service handle from being released in
                        // the middle of the call.
                        hService.DangerousAddRef(ref hService_addref);
                        __hService = (SC_HANDLE)hService.DangerousGetHandle();
                    }
                    else
                    {
                        throw new ArgumentNullException(nameof(hService));
                    }
                    // The BOOL is returned unchanged, and false means the change failed, with the
                    // error code left in the last Win32 error.
                    return ChangeServiceConfig(__hService, dwServiceType, dwStartType, dwErrorControl, (PCWSTR)pBinaryPathName, (PCWSTR)pLoadOrderGroup, lpdwTagId, (PCWSTR)pDependencies, (PCWSTR)pServiceStartName, (PCWSTR)pPassword, (PCWSTR)pDisplayName);
                }
            }
            finally
            {
                // Releases the reference only if one was taken.
                if (hService_addref)
                    hService.DangerousRelease();
            }
        }
        
        /// <summary>
        ///   <para>Changes the optional configuration parameters of a service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-changeserviceconfig2w
        [DllImport("ADVAPI32.dll", EntryPoint = "ChangeServiceConfig2W", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern unsafe Windows.Win32.Foundation.BOOL ChangeServiceConfig2W(Windows.Win32.System.Services.SC_HANDLE hService, Windows.Win32.System.Services.SERVICE_CONFIG dwInfoLevel, [global::System.Runtime.InteropServices.Optional] void* lpInfo);

        /// <summary>
        ///   <para>Changes the optional configuration parameters of a service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-changeserviceconfig2w
        internal static unsafe Windows.Win32.Foundation.BOOL ChangeServiceConfig2W(SafeHandle hService, Windows.Win32.System.Services.SERVICE_CONFIG dwInfoLevel, void* lpInfo)
        {
            // Only the handle needs guarding here, because lpInfo arrives as an unmanaged pointer;
            // the structure it points to must match dwInfoLevel and stay fixed until the call
            // returns, which the caller has to ensure.
            bool hService_addref = false;
            try
            {
                SC_HANDLE __hService = default;
                if (hService is not null)
                {
                    hService.DangerousAddRef(ref hService_addref);
                    __hService = (SC_HANDLE)hService.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(hService));
                }
                // The native function reads lpInfo according to dwInfoLevel, so a mismatched pair
                // gives wrong settings or a failed call.
                return ChangeServiceConfig2W(__hService, dwInfoLevel, lpInfo);
            }
            finally
            {
                // Releases the handle reference on both success and exception paths.
                if (hService_addref)
                    hService.DangerousRelease();
            }
        }
        
        /// <summary>
        ///   <para>Retrieves the configuration parameters of the specified service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-queryserviceconfigw
        [DllImport("ADVAPI32.dll", EntryPoint = "QueryServiceConfigW", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern unsafe BOOL QueryServiceConfig(global::Windows.Win32.System.Services.SC_HANDLE hService, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.System.Services.QUERY_SERVICE_CONFIGW* lpServiceConfig, uint cbBufSize, uint* pcbBytesNeeded);

        /// <summary>
        ///   <para>Retrieves the configuration parameters of the specified service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-queryserviceconfigw
        internal static unsafe Windows.Win32.Foundation.BOOL QueryServiceConfig(SafeHandle hService, Windows.Win32.System.Services.QUERY_SERVICE_CONFIGW* lpServiceConfig, uint cbBufSize, out uint pcbBytesNeeded)
        {
            // The caller passes the buffer as a raw pointer plus its size in bytes, and
            // pcbBytesNeeded receives the size the native function needs. A caller can therefore
            // first pass a null pointer with size 0 to learn the size, then allocate that many
            // bytes and call again.
            bool hService_addref = false;
            try
            {
                // Pins the out parameter so the native function can write the required size
                // straight into the caller's variable.
                fixed (uint* pcbBytesNeeded_local = &pcbBytesNeeded)
                {
                    SC_HANDLE __hService = default;
                    if (hService is not null)
                    {
                        hService.DangerousAddRef(ref hService_addref);
                        __hService = (SC_HANDLE)hService.DangerousGetHandle();
                    }
                    else
                    {
                        throw new ArgumentNullException(nameof(hService));
                    }
                    // The caller must keep lpServiceConfig fixed and at least cbBufSize bytes long
                    // until this call returns.
                    return QueryServiceConfig(__hService, lpServiceConfig, cbBufSize, pcbBytesNeeded_local);
                }
            }
            finally
            {
                // Releases the handle reference taken above, if one was taken.
                if (hService_addref)
                    hService.DangerousRelease();
            }
        }
        
        /// <summary>
        ///   <para>Retrieves the optional configuration parameters of the specified service based on the information level.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-queryserviceconfig2w
        [DllImport("ADVAPI32.dll", EntryPoint = "QueryServiceConfig2W", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern unsafe Windows.Win32.Foundation.BOOL QueryServiceConfig2W(Windows.Win32.System.Services.SC_HANDLE hService, Windows.Win32.System.Services.SERVICE_CONFIG dwInfoLevel, [global::System.Runtime.InteropServices.Optional] byte* lpBuffer, uint cbBufSize, uint* pcbBytesNeeded);

        /// <summary>
        ///   <para>Retrieves the optional configuration parameters of the specified service based on the information level.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-queryserviceconfig2w
        internal static unsafe Windows.Win32.Foundation.BOOL QueryServiceConfig2W(SafeHandle hService, Windows.Win32.System.Services.SERVICE_CONFIG dwInfoLevel, Span<byte> lpBuffer, out uint pcbBytesNeeded)
        {
            // Takes the buffer as a Span so its length goes to cbBufSize automatically; an empty
            // span gives a null pointer and size 0, which is the shape of a size-only query.
            bool hService_addref = false;
            try
            {
                // Pins both the out size and the span's first byte; GetPinnableReference on an
                // empty span returns a null reference, so pBuffer is then null.
                fixed (uint* pcbBytesNeeded_local = &pcbBytesNeeded)
                fixed (byte* pBuffer = &lpBuffer.GetPinnableReference())
                {
                    SC_HANDLE __hService = default;
                    if (hService is not null)
                    {
                        hService.DangerousAddRef(ref hService_addref);
                        __hService = (SC_HANDLE)hService.DangerousGetHandle();
                    }
                    else
                    {
                        throw new ArgumentNullException(nameof(hService));
                    }
                    // The span length is cast to uint, so a 512-byte span passes cbBufSize 512; if
                    // that is too small, the call returns false and puts the needed size in
                    // pcbBytesNeeded.
                    return QueryServiceConfig2W(__hService, dwInfoLevel, pBuffer, (uint)lpBuffer.Length, pcbBytesNeeded_local);
                }
            }
            finally
            {
                // Releases the handle reference taken above, if one was taken.
                if (hService_addref)
                    hService.DangerousRelease();
            }
        }
        
        /// <summary>
        ///   <para>Sends a control code to a service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-controlservice
        [DllImport("ADVAPI32.dll", EntryPoint = "ControlService", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL ControlService(global::Windows.Win32.System.Services.SC_HANDLE hService, uint dwControl, global::Windows.Win32.System.Services.SERVICE_STATUS* lpServiceStatus);

        /// <summary>
        ///   <para>Sends a control code to a service.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-controlservice
        internal static unsafe Windows.Win32.Foundation.BOOL ControlService(SafeHandle hService, uint dwControl, out Windows.Win32.System.Services.SERVICE_STATUS lpServiceStatus)
        {
            // Sends dwControl, such as SERVICE_CONTROL_STOP, through the given service handle, and
            // lets the native function fill in the caller's SERVICE_STATUS.
            bool hService_addref = false;
            try
            {
                // Pins the out SERVICE_STATUS so the service's latest reported status is written
                // directly into the caller's variable.
                fixed (Windows.Win32.System.Services.SERVICE_STATUS* lpServiceStatus_local = &lpServiceStatus)
                {
                    SC_HANDLE __hService = default;
                    if (hService is not null)
                    {
                        hService.DangerousAddRef(ref hService_addref);
                        __hService = (SC_HANDLE)hService.DangerousGetHandle();
                    }
                    else
                    {
                        throw new ArgumentNullException(nameof(hService));
                    }
                    // A false result means the control was not delivered, and the last Win32 error
                    // holds the reason.
                    return ControlService(__hService, dwControl, lpServiceStatus_local);
                }
            }
            finally
            {
                // Releases the handle reference taken above, if one was taken.
                if (hService_addref)
                    hService.DangerousRelease();
            }
        }
        
        /// <summary>
        ///   <para>Marks the specified service for deletion from the service control manager database.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-deleteservice
        [DllImport("ADVAPI32.dll", EntryPoint = "DeleteService", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.BOOL DeleteService(global::Windows.Win32.System.Services.SC_HANDLE hService);

        /// <summary>
        ///   <para>Marks the specified service for deletion from the service control manager database.</para>
        /// </summary>
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-deleteservice
        internal static Windows.Win32.Foundation.BOOL DeleteService(SafeHandle hService)
        {
            // Only marks the service for deletion. The reference is held just for the native call,
            // and the handle stays open afterwards for the caller to dispose.
            bool hService_addref = false;
            try
            {
                SC_HANDLE __hService = default;
                if (hService is not null)
                {
                    hService.DangerousAddRef(ref hService_addref);
                    __hService = (SC_HANDLE)hService.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(hService));
                }
                // Forwards the raw handle and returns the native BOOL unchanged.
                return DeleteService(__hService);
            }
            finally
            {
                // Releases the handle reference taken above, if one was taken.
                if (hService_addref)
                    hService.DangerousRelease();
            }
        }
    }
}
