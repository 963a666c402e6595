/*
 * Runs a delegate on the calling thread while a timer watches it, and returns a Result instead of
 * letting the timeout escape. When Timeout elapses, the timer callback runs on another thread and
 * either aborts the watched thread with a per-call cookie as abort reason or suspends it to hand
 * its stack to Callback. The catch in Run<TInput, TResult> reads the abort reason back by
 * reflection and handles only aborts carrying its own cookie. The non-generic overloads wrap their
 * actions so all runs share that one path.
 */
using System;
using System.Diagnostics;
using System.Threading;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools.Threading
{
    public static class ThreadProbe
    {
        public enum Mode
        {
            /// <summary>
            /// Abort the thread and silent return the error from the method.
            /// </summary>
            AbortThread = 0,

            /// <summary>
            /// Abort the thread and throw the exception.
            /// </summary>
            AbortThreadAndRethrow,

            /// <summary>
            /// Doesn't abort the thread. Signalize if watched thread is not responsed.
            /// </summary>
            CaptureStack
        }

        /// <summary>
        /// Timeout delays the first tick; Interval, when set, repeats it, otherwise the timer fires
        /// once.
        /// </summary>
        public class Settings
        {
            public TimeSpan Timeout { get; set; }

            public TimeSpan? Interval { get; set; }

            public Mode Mode { get; set; }

            public Action<StackTrace> Callback { get; set; }
        }
        
        private class Context
        {
            public Thread Thread { get; set; }

            /// <summary>
            /// A fresh object per call, so an abort can be matched to the Run that asked for it.
            /// </summary>
            public object Cookie { get; set; }

            public Settings Settings { get; set; }
        }

        public static Result Run(Action action, Settings settings)
        {
            // Returning true lets a void action use the generic path; the Result<bool> is then
            // converted to a plain Result.
            return (Result) Run<object, bool>(
                i =>
                {
                    action();
                    return true;
                }, null, settings);
        }

        /// <summary>
        /// Call the specified <paramref name="action"/> on the current thread which will be aborted after time passed.
        /// </summary>
        /// <param name="action">The code which must be executed.</param>
        /// <param name="input">The input dependency only for one Run call.</param>
        /// <param name="settings">Thread probe settings.</param>
        public static Result Run<TInput>(Action<TInput> action, TInput input, Settings settings)
        {
            return (Result) Run<TInput, bool>(
                i =>
                {
                    action(i);
                    return true;
                }, input, settings);
        }

        /// <summary>
        /// Call the specified <paramref name="action"/> on the current thread which will be aborted after time passed.
        /// </summary>
        public static Result<TResult> Run<TInput, TResult>(Func<TInput, TResult> action, TInput input, Settings settings)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            var context = CreateContext(settings);
            // Disposing the timer when the using block ends stops further ticks once the action
            // has returned or failed.
            using (var timer = new Timer(TimerCallback, context, settings.Timeout,
                settings.Interval ?? System.Threading.Timeout.InfiniteTimeSpan))
            {
                try
                {
                    return Result.Success(action(input));
                }
                catch (ThreadAbortException ex) when (GetAbortReason(Thread.CurrentThread) == context.Cookie)
                {
                    // ResetAbort cancels the runtime's automatic rethrow at the end of this catch;
                    // aborts with another reason fail the filter and pass through untouched.
                    Thread.ResetAbort();

                    if (settings.Mode == Mode.AbortThreadAndRethrow)
                    {
                        throw;
                    }

                    // The stack comes from the exception, so it shows where the action was when it
                    // was aborted.
                    settings.Callback?.Invoke(new StackTrace(ex, fNeedFileInfo: false));

                    return Result.Failure<TResult>(ex.Message);
                }
            }
        }

        private static Context CreateContext(Settings args)
        {
            return new Context
            {
                Thread = Thread.CurrentThread,
                Cookie = new object(),
                Settings = args
            };
        }

        private static void TimerCallback(object state)
        {
            Context context = (Context) state;
            Thread thread = context.Thread;

            // A tick can arrive after the thread has ended; nothing is done then.
            if (thread?.IsAlive != true)
            {
                return;
            }

            switch (context.Settings.Mode)
            {
                case Mode.AbortThread:
                case Mode.AbortThreadAndRethrow:
                    AbortThread(thread, context);
                    break;

                case Mode.CaptureStack:
                    CaptureStack(thread, context);
                    break;
            }
        }

        private static void AbortThread(Thread thread, Context context)
        {
            thread.Abort(context.Cookie);
        }

        private static void CaptureStack(Thread thread, Context context)
        {
            // The thread is suspended while its stack is read, and resumed in finally even if
            // Callback throws.
            thread.Suspend();

            try
            {
                context.Settings.Callback?.Invoke(new StackTrace(thread, needFileInfo: false));
            }
            finally
            {
                thread.Resume();
            }
        }

        private static Func<Thread, object> CreateAbortReasonGetter()
        {
            // If the non-public AbortReason property is not found, getter is null and the delegate
            // returns null, so no abort ever matches a cookie.
            System.Reflection.MethodInfo getter =
                typeof(Thread)
                    .GetProperty(
                        "AbortReason",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    ?.GetGetMethod(nonPublic: true);

            return thread => getter?.Invoke(thread, Array.Empty<object>());
        }

        private static readonly Func<Thread, object> GetAbortReason = CreateAbortReasonGetter();
    }
}
