/*
 * Implements ITime with the real clock and System.Threading.Timer, exposing each timer only
 * through ITimer.
 */
using System;
using System.Threading;

namespace Jalmetec.Service.Utils
{
    public sealed class SystemTime : ITime
    {
        /// <summary>
        /// Returns local time rather than UTC, so values jump when daylight saving changes.
        /// </summary>
        DateTime ITimeSource.Now => DateTime.Now;

        ITimer ITimerFactory.CreateTimer(Action callback, TimeSpan dueTime, TimeSpan period)
        {
            // System.Threading.Timer runs callbacks on thread-pool threads, so a slow callback can
            // overlap the next tick.
            return new SystemTimer(new Timer(_ => callback(), null, dueTime, period));
        }

        ITimer ITimerFactory.CreateTimer<TState>(Action<TState> callback, TState state, TimeSpan dueTime, TimeSpan period)
        {
            // The state arrives as object and is cast back to TState before the call.
            return new SystemTimer(new Timer(s => callback((TState)s), state, dueTime, period));
        }

        private sealed class SystemTimer : ITimer
        {
            private readonly Timer _timer;

            public SystemTimer(Timer timer)
            {
                _timer = timer ?? throw new ArgumentNullException(nameof(timer));
            }

            public void Change(TimeSpan dueTime, TimeSpan period)
            {
                _timer.Change(dueTime, period);
            }

            public void Dispose()
            {
                _timer.Dispose();
            }
        }
    }
}
