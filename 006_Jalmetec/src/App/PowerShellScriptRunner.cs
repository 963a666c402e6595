using System;
using System.Linq;
using System.Text;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using ZenveVia.Common.Tools;

namespace Jalmetec.App
{
    /// <summary>
    /// Runs a script that the service hands to the tray in the user's session: powershell.exe gets
    /// the modules' imports and the script as its encoded command, the variables as environment
    /// variables, and the script's timeout and output limit.
    /// </summary>
    public class PowerShellScriptRunner : IPowerShellScriptRunner
    {
        public ProcessResult RunScript(PowerShellScript batch)
        {
            var imports = (batch.Modules ?? new string[0]).Select(module => $"Import-Module '{module.Replace("'", "''")}'\n");
            var command = Convert.ToBase64String(Encoding.Unicode.GetBytes(string.Concat(imports) + batch.Script));

            return ProcessUtils.ExecuteHiddenApp(new ExecuteHiddenAppInfo("powershell.exe")
            {
                Arguments = $"-NoProfile -NonInteractive -ExecutionPolicy Bypass -EncodedCommand {command}",
                Timeout = batch.Timeout,
                IncludeErrorToOutput = true,
                Environment = batch.Variables,
                OutputSizeLimit = batch.OutputSizeLimit
            });
        }
    }
}
