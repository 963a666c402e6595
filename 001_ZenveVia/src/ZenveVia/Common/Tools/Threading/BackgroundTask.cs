/*
 * Starts fire-and-forget work on its own task and logs its start, end or failure. Each run is
 * tagged with a short id that is pushed into the log scope.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using ZenveVia.Common.Tools.Logging;

namespace ZenveVia.Common.Tools.Threading
{
    public static class BackgroundTask
    {
        private static int _counter;

        public static void Run(Action action)
        {
            // The task is never returned, so no caller observes it; RunAny is what keeps
            // exceptions from going unobserved.
            Task.Factory
                .StartNew(
                    state =>
                    {
                        RunAny(
                            (Delegate) state, 
                            x => ((Action) x)());
                    },
                    action,
                    TaskCreationOptions.LongRunning);
        }

        public static void Run(Func<Task> action)
        {
            Task.Factory
                .StartNew(
                    state =>
                    {
                        // Blocks the worker until the returned task finishes, so "Task completed."
                        // follows the whole async work and its exceptions reach the catch below.
                        RunAny(
                            (Delegate) state,
                            x => ((Func<Task>) x)().GetAwaiter().GetResult());
                    },
                    action,
                    TaskCreationOptions.LongRunning);
        }

        private static void RunAny(Delegate action, Action<Delegate> wrapper)
        {
            string taskId = GetTaskId(action);
            using (LogScope.Push($"[{taskId}]"))
            {
                try
                {
                    Log.Information("Task started.");
                    wrapper(action);
                    Log.Information("Task completed.");
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed; nothing reaches the code that started
                    // the task.
                    Log.Error(ex, "Task caught an exception.");
                }
            }
        }

        internal static string GetTaskId(Delegate action)
        {
            var (codeId, stateId, counter) = GetTaskRawId(action);

            // Each part keeps only its low 12 bits as three hex digits; counter 4097 (0x1001)
            // gives "001", so ids repeat after 4096 runs.
            return $"{codeId & 0xFFF:x3}.{stateId & 0xFFF:x3}.{counter & 0xFFF:x3}";
        }

        internal static (int, int, int) GetTaskRawId(Delegate action)
        {
            var codeId = action.Method.GetHashCode();
            // Static delegates have no target, so their state part is 0.
            var stateId = action.Target?.GetHashCode() ?? 0;
            var counter = Interlocked.Increment(ref _counter);

            return (codeId, stateId, counter);
        }
    }
}
