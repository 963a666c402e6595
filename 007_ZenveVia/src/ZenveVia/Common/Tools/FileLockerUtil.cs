using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZenveVia.Common.Tools
{
	/// <summary>
	/// Asks the Windows Restart Manager which processes hold a file open. Where the Restart
	/// Manager cannot be asked, the answer is null and the error is handed out.
	/// </summary>
	public static class FileLockerUtil
	{
		private const int RmRebootReasonNone = 0;
		private const int CCH_RM_MAX_APP_NAME = 255;
		private const int CCH_RM_MAX_SVC_NAME = 63;
		private const int ERROR_MORE_DATA = 234;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct RM_PROCESS_INFO
		{
			public RmUniqueProcess Process;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
			public string strAppName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
			public string strServiceShortName;
			public int ApplicationType;
			public uint AppStatus;
			public uint TSSessionId;
			[MarshalAs(UnmanagedType.Bool)]
			public bool bRestartable;
		}

		[DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
		private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
			uint nApplications, [In] RmUniqueProcess[] rgApplications, uint nServices, string[] rgsServiceNames);

		[DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
		private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

		[DllImport("rstrtmgr.dll")]
		private static extern int RmEndSession(uint pSessionHandle);

		[DllImport("rstrtmgr.dll")]
		private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
			[In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

		/// <summary>
		/// The processes locking the file, or null when none could be named.
		/// </summary>
		public static List<Process> WhoIsLockingSafe(string path, out Exception error)
		{
			error = null;
			try
			{
				var processes = WhoIsLocking(path);
				return processes.Count > 0 ? processes : null;
			}
			catch (Exception e)
			{
				error = e;
				return null;
			}
		}

		private static List<Process> WhoIsLocking(string path)
		{
			var processes = new List<Process>();
			var result = RmStartSession(out var handle, 0, Guid.NewGuid().ToString());
			if (result != 0)
			{
				throw new Exception($"Could not begin a Restart Manager session ({result}).");
			}

			try
			{
				uint needed, count = 0, reasons = RmRebootReasonNone;
				result = RmRegisterResources(handle, 1, new[] { path }, 0, null, 0, null);
				if (result != 0)
				{
					throw new Exception($"Could not register the resource ({result}).");
				}

				result = RmGetList(handle, out needed, ref count, null, ref reasons);
				if (result == ERROR_MORE_DATA)
				{
					var infos = new RM_PROCESS_INFO[needed];
					count = needed;
					result = RmGetList(handle, out needed, ref count, infos, ref reasons);
					if (result != 0)
					{
						throw new Exception($"Could not list the processes ({result}).");
					}

					for (var i = 0; i < count; i++)
					{
						try
						{
							processes.Add(Process.GetProcessById(infos[i].Process.dwProcessId));
						}
						catch (ArgumentException)
						{
							// the process has ended meanwhile
						}
					}
				}
				else if (result != 0)
				{
					throw new Exception($"Could not list the processes ({result}).");
				}
			}
			finally
			{
				RmEndSession(handle);
			}

			return processes;
		}
	}
}
