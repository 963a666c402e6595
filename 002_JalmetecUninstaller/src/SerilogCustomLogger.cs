using System;
using Serilog;
using ZenveVia.Common.Tools.Logging;

namespace Jalmetec.Uninstaller
{
    /// <summary>
    /// Passes StoppingAppHelper's messages on to the uninstaller's Serilog log.
    /// </summary>
    public class SerilogCustomLogger : ICustomLogger
    {
        public void Information(string message) => Log.Information(message);

        public void Error(string message) => Log.Error(message);

        public void Error(Exception exception, string message) => Log.Error(exception, message);
    }
}
