using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using ZenveVia.Common.Tools.Models;
using ZenveVia.Common.Tools.PlatformInvoke;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Lists the console session plus every active or connected remote session, each with the user
    /// name resolved or the system account name substituted.
    /// </summary>
    public static class ActiveSession
    {
        public static List<WindowsSession> GetSessionList()
        {
            // The console session is added first without checking its state, so the list is never
            // empty even when enumeration fails.
            var activeSessionId = Kernel32.WTSGetActiveConsoleSessionId();
            var activeUserName = GetUsernameFromSessionId(activeSessionId);

            var sessions = new List<WindowsSession>()
            {
                new WindowsSession()
                {
                    Id = activeSessionId,
                    Name = "Console",
                    Type = WindowsSessionType.Console,
                    UserName = activeUserName,
                },
            };

            IntPtr pSessions = IntPtr.Zero;
            int sessionCount = 0;

            try
            {
                // retrieves a list of all the sessions on the Remote Desktop session host server.
                // https://msdn.microsoft.com/en-us/library/aa383832.aspx
                if (Wtsapi32.WTSEnumerateSessions(
                        StructsAndConstants.WTS_CURRENT_SERVER_HANDLE,
                        0,
                        1,
                        ref pSessions,
                        ref sessionCount
                    ) == 0)
                {
                    // On enumeration failure only the console entry is returned; the finally block
                    // still runs and frees a zero pointer.
                    return sessions;
                }

                // The buffer is a packed array of sessionCount structs, so each entry sits
                // dataSize bytes after the previous one.
                int dataSize = Marshal.SizeOf(typeof(StructsAndConstants.WTS_SESSION_INFO));
                IntPtr item = pSessions;

                for (int i = 0; i < sessionCount; i++)
                {
                    StructsAndConstants.WTS_SESSION_INFO sessionInfo =
                        (StructsAndConstants.WTS_SESSION_INFO)Marshal
                            .PtrToStructure(item, typeof(StructsAndConstants.WTS_SESSION_INFO));

                    // The pointer is advanced before any continue, so skipped entries never leave
                    // it pointing at the wrong struct.
                    item += dataSize;

                    // Disconnected, idle, listening and other states are dropped; only sessions
                    // with a live connection are reported.
                    if (sessionInfo.State != StructsAndConstants.WTS_CONNECTSTATE_CLASS.WTSActive &&
                        sessionInfo.State != StructsAndConstants.WTS_CONNECTSTATE_CLASS.WTSConnected)
                        continue;

                    // skip active console, if already has been appended
                    if (sessionInfo.SessionID == activeSessionId)
                        continue;

                    // session id overflow
                    if (sessionInfo.SessionID == uint.MaxValue)
                        continue;

                    // This costs one more session query per listed session, and a session without
                    // a user yields the system account name.
                    var username = GetUsernameFromSessionId(sessionInfo.SessionID);

                    sessions.Add(new WindowsSession()
                    {
                        Id = sessionInfo.SessionID,
                        Name = sessionInfo.pWinStationName,
                        Type = WindowsSessionType.RDP,
                        UserName = username,
                    });
                }
            }
            finally
            {
                // Runs on both the early return and the normal path, so the enumeration buffer is
                // released exactly once.
                Wtsapi32.WTSFreeMemory(pSessions);
            }

            return sessions;
        }

        /// <summary>
        /// Returns the name of the User associated with
        /// the specific session id
        /// 
        /// The system account name will be substituted if no user name is
        /// logged in to the session
        /// </summary>
        /// <param name="sessionId">The Windows Sesion Id</param>
        /// <returns>The User Account Name or null (never empty)</returns>
        public static string GetUsernameFromSessionId(uint sessionId)
        {
            // The buffer starts at zero so the finally block can tell whether the query allocated
            // anything.
            IntPtr buffer = IntPtr.Zero;

            try
            {
                var result = Wtsapi32.WTSQuerySessionInformation(IntPtr.Zero, sessionId, StructsAndConstants.WTS_INFO_CLASS.WTSUserName, out buffer, out uint bytesReturned);

                // https://msdn.microsoft.com/en-us/library/aa383861.aspx
                //  - If the function fails, the return value is zero.
                //  - If the return value is zero, call GetLastError to retrieve the error code for the failure.
                //  - While accessing session information from another application, you should always handle structured exception handling to catch exceptions that can occur when data is accessed. Data is being marshaled between processes and can be changed by the other process.
                
                // Remote Desktop Services UserName Information
                // The user name of the session. If WTSQuerySessionInformation is called and the WTSUserName flag is set for the WTSInfoClass parameter,
                //   WTSQuerySessionInformation returns a one-byte buffer that contains a null-terminated character for the *ppbuffer parameter.
                if (result && bytesReturned > 1)
                {
                    // The ANSI variant of the conversion is used, so the query is expected to
                    // return single-byte characters.
                    return Marshal.PtrToStringAnsi(buffer);
                }

                // we don't have permission to get the associated user name,
                //   most likely because no user is currently logged on this
                //   particular session
                return GetSystemAccountName();
            }
            finally
            {
                // always ensure that we free the allocated buffer
                if (buffer != IntPtr.Zero)
                {
                    Wtsapi32.WTSFreeMemory(buffer);
                }
            }
        }

        /// <summary>
        /// Same query pattern as the user name lookup, but returns null rather than the system
        /// account name when nothing is available.
        /// </summary>
        public static string GetUserDomainFromSessionId(uint sessionId)
        {
            IntPtr buffer = IntPtr.Zero;

            try
            {
                var result = Wtsapi32.WTSQuerySessionInformation(IntPtr.Zero, sessionId, StructsAndConstants.WTS_INFO_CLASS.WTSDomainName, out buffer, out uint bytesReturned);

                // A one-byte result holds only the terminator, so a buffer that small is treated
                // as no domain.
                if (result && bytesReturned > 1)
                {
                    return Marshal.PtrToStringAnsi(buffer);
                }

                return null;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Wtsapi32.WTSFreeMemory(buffer);
                }
            }
            
        }

        /// <summary>
        /// Returns a SafeAccessTokenHandle for the specific session id
        /// </summary>
        /// <param name="sessionId">The Windows Sesion Id</param>
        /// <returns>The SafeAccessTokenHandle or SafeAccessTokenHandle.InvalidHandle</returns>
        public static SafeAccessTokenHandle GetUserTokenFromSessionId(uint sessionId)
        {
            // The returned handle is owned by the SafeAccessTokenHandle, which closes it when
            // disposed.
            var tokenHandle = IntPtr.Zero;

            if (!Wtsapi32.WTSQueryUserToken(sessionId, ref tokenHandle))
            {
                // On failure the caller gets the invalid handle rather than null, so it should
                // check IsInvalid.
                return SafeAccessTokenHandle.InvalidHandle;
            }

            return new SafeAccessTokenHandle(tokenHandle);
        }

        /// <summary>
        /// Determines whether any user session is avaliable and active
        /// </summary>
        /// <returns>true when any user session is avaliable and active; otherwise false</returns>
        public static bool IsAnyUserSessionActive()
        {
            // The comparison ignores case because the session query and the account translation
            // can differ in case.
            var systemAccountName = GetSystemAccountName();

            var sessions = GetSessionList();

            // The console entry is always present, so this is true whenever the console or any
            // remote session has a real user name.
            return sessions.Any(x => !string.Equals(systemAccountName, x.UserName, StringComparison.OrdinalIgnoreCase));
        }

        // Generate a SecurityIdentifier object that represents the LocalSystem account;
        // Call the SecurityIdentifier.Translate method to translate the security identifier into an NTAccount;
        // Call the ToString method of the NTAccount to retrieve its user name;
        //   Obtain a two-element array that contains the user domain and user name. The array should have two elements, with the first element containing the domain name and the second element containing the user name.
        //   Obtain the last element of the array, which is the user name.
        private static string GetSystemAccountName()
        {
            // The account name is localized, so it is resolved from the well-known SID rather than
            // written as a literal.
            var securityIdentifier = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            if (securityIdentifier == null)
                return null;

            var account = securityIdentifier.Translate(typeof(NTAccount));
            if (account == null)
                return null;

            var name = account.ToString();
            if (name == null)
                return null;

            var parts = name.Split('\\');
            if (parts == null)
                return null;

            // For a name such as "NT AUTHORITY\SYSTEM" this yields "SYSTEM"; a name without a
            // backslash is returned whole.
            return parts.LastOrDefault();
        }

        public static bool IsCurrentProcessInSession(int? targetSessionId)
        {
            // https://msdn.microsoft.com/en-us/library/windows/desktop/ms682623(v=vs.85).aspx
            // If this function succeeds, the return value is the identifier of the active session in the local computer, otherwise it's 0xFFFFFFFF
            //   or if there is no attached physical or virtual session, the return is the value 0xFFFFFFFF.

            var targetUint = targetSessionId.HasValue ? (uint?)targetSessionId.GetValueOrDefault() : null;

            // With no target, the check is against the console session; a console query that fails
            // returns uint.MaxValue and never matches.
            return Process.GetCurrentProcess().SessionId == (targetUint ?? Kernel32.WTSGetActiveConsoleSessionId());
        }
    }
}
