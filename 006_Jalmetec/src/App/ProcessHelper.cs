using System;
using System.Diagnostics;
using System.Linq;
using Serilog;
using ZenveVia.Common.Tools;

namespace Jalmetec.App
{
    internal static class ProcessHelper
    {
        /// <summary>
        /// Kills the process tree of every process with this name whose id is not in exceptIds.
        /// A process that cannot be killed is logged and skipped.
        /// </summary>
        public static void KillProccessesByNameExcept(string processName, int[] exceptIds)
        {
            foreach (var process in Process.GetProcessesByName(processName))
            {
                using (process)
                {
                    if (exceptIds.Contains(process.Id))
                    {
                        continue;
                    }

                    try
                    {
                        process.KillProcessTree();
                    }
                    catch (Exception e)
                    {
                        Log.Warning(e, "Can't kill {processName} ({id})", processName, process.Id);
                    }
                }
            }
        }
    }
}
