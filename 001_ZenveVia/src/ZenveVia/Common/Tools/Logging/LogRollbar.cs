/*
 * Pushes a rollbarMinimumLevel property onto Serilog's ambient log context for one using scope;
 * disposing the returned object pops it again.
 */
using Serilog.Context;
using System;
using Serilog.Events;

namespace ZenveVia.Common.Tools.Logging;

public sealed class LogRollbar : IDisposable
{
    private readonly IDisposable _logContext;

    public static LogRollbar SetMinimumLevel(LogEventLevel level) => new(level);
    
    private LogRollbar(LogEventLevel level)
    {
        _logContext = LogContext.PushProperty("rollbarMinimumLevel", level);
    }
    
    public void Dispose() => _logContext.Dispose();
}
