/*
 * Writes a log event through a child logger that carries rollbarMinimumLevel set to Verbose,
 * leaving the caller's logger unchanged. The two overloads that take a level write at that level,
 * and the two without a level pass Error to them.
 */
using System;
using Serilog;
using Serilog.Events;

namespace ZenveVia.Common.Tools.Logging;

public static class LogRollbarLevelExtensions
{
    public static void Rollbar(this ILogger logger, LogEventLevel logEventLevel, string message, params object[] parameters)
    {
        logger.ForContext("rollbarMinimumLevel", LogEventLevel.Verbose).Write(logEventLevel, message, parameters);
    }
    
    public static void Rollbar(this ILogger logger, LogEventLevel logEventLevel, Exception exception, string message, params object[] parameters)
    {
        logger.ForContext("rollbarMinimumLevel", LogEventLevel.Verbose).Write(logEventLevel, exception, message, parameters);
    }
    
    /// <summary>
    /// Same as the level overload with Error, so `logger.Rollbar("x")` writes an Error event tagged
    /// Verbose.
    /// </summary>
    public static void Rollbar(this ILogger logger, string message, params object[] parameters)
    {
        Rollbar(logger, LogEventLevel.Error, message, parameters);
    }

    public static void Rollbar(this ILogger logger, Exception exception, string message, params object[] parameters)
    {
        Rollbar(logger, LogEventLevel.Error, exception, message, parameters);
    }
}
