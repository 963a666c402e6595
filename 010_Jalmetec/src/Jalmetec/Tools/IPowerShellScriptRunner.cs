/*
 * Contract for running a PowerShellScript and getting back the ProcessResult of that run.
 */
using ZenveVia.Common.Tools;
using Serilog;
using Jalmetec.Contracts.Models;

namespace Jalmetec.Tools
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/system.diagnostics.processstartinfo.aspx
    /// </summary>
    public interface IPowerShellScriptRunner
    {
        ProcessResult RunScript(PowerShellScript batch);
    }
}
