/*
 * Times an async operation, logs when it starts and ends, and raises the end message to a higher
 * level when the operation runs too long.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Serilog;
using Serilog.Events;

namespace ZenveVia.Common.Tools;

public abstract class DiagnosticTools
{
    public static async Task LogRunTimeWithThresholdAsync(Func<Task> func
            , string functionName
            , TimeSpan threshold
            , ILogger logger
            , LogEventLevel baseEventLevel
            , LogEventLevel thresholdEventLevel)
    {
        logger.Write(baseEventLevel, "Starting {function}", functionName);
        var stopwatch = Stopwatch.StartNew();
        await func();
        stopwatch.Stop();

        var runTime = stopwatch.Elapsed;
        // Escalates only when the run is strictly slower than the threshold: with a 500 ms
        // threshold, 500 ms stays at the base level and 501 ms uses thresholdEventLevel. If func
        // throws, no completion is logged.
        logger.Write(runTime > threshold ? thresholdEventLevel : baseEventLevel, "{function} completed in {time}ms"
                , functionName
                , runTime.TotalMilliseconds);
    }
}
