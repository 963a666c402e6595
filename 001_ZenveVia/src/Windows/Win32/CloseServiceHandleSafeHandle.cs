/*
 * Owns a service control manager or service handle and closes it through CloseServiceHandle when
 * it is disposed or finalized, so the native handles that PInvoke hands back are released even
 * when an exception unwinds past them.
 */
namespace Windows.Win32
{
    using global::System;
    using global::System.Runtime.InteropServices;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal class CloseServiceHandleSafeHandle : SafeHandle
    {
        /// <summary>
        /// -1 is only the starting value given to the base class; the handle that matters is stored
        /// afterwards by SetHandle.
        /// </summary>
        private readonly static nint INVALID_HANDLE_VALUE = new IntPtr(-1);
        
        internal CloseServiceHandleSafeHandle() : base(INVALID_HANDLE_VALUE, true)
        {
        }
        
        internal CloseServiceHandleSafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(INVALID_HANDLE_VALUE, ownsHandle)
        {
            SetHandle(preexistingHandle);
        }
        
        public override bool IsInvalid
        {
            get
            {
                // Both -1 and 0 count as invalid, and a failed open returns 0; the base class
                // skips ReleaseHandle for invalid handles, so no close is attempted on a failed
                // handle.
                return handle.ToInt64() == -1 || handle.ToInt64() == 0;
            }
        }
        
        // https://learn.microsoft.com/windows/win32/api/winsvc/nf-winsvc-closeservicehandle
        // BOOL CloseServiceHandle( [in] SC_HANDLE hSCObject );
        protected override bool ReleaseHandle()
        {
            // The native BOOL converts to bool here, and false tells the runtime that the release
            // failed.
            return PInvoke.CloseServiceHandle((global::Windows.Win32.System.Services.SC_HANDLE)this.handle);
        }
    }
}
