/*
 * Declares Windows Terminal Services imports for listing sessions, getting a session's user token
 * or details, and freeing what these return.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenveVia.Common.Tools.PlatformInvoke
{
    public class Wtsapi32
    {
        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSQueryUserToken(UInt32 sessionId, ref IntPtr phToken);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        public static extern Int32 WTSEnumerateSessions(IntPtr hServer, Int32 reserved, Int32 version, ref IntPtr ppSessionInfo, ref Int32 pCount);

        /// <summary>
        /// Buffers returned through ppSessionInfo or ppBuffer are allocated by the system and must
        /// be released with this call.
        /// </summary>
        [DllImport("wtsapi32.dll", ExactSpelling = true)]
        public static extern void WTSFreeMemory(IntPtr memory);

        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSQuerySessionInformation(System.IntPtr hServer, uint sessionId, StructsAndConstants.WTS_INFO_CLASS wtsInfoClass, out System.IntPtr ppBuffer, out uint pBytesReturned);
    }
}
