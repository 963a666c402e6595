/*
 * Exposes two kernel32 imports: closing a native handle, and reading the session id attached to
 * the physical console.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenveVia.Common.Tools.PlatformInvoke
{
    public class Kernel32
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hSnapshot);

        [DllImport("kernel32.dll")]
        public static extern uint WTSGetActiveConsoleSessionId();
    }
}
