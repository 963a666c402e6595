/*
 * Process ID and start time in sequential layout for native marshalling; together they identify
 * one process even after ID reuse.
 */
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;
using ZenveVia.Common.Tools.Logging;

namespace ZenveVia.Common.Tools
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct RmUniqueProcess
	{
		public readonly int dwProcessId;
		public readonly System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
	}
}
