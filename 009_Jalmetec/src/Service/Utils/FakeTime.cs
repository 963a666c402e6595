/*
 * Simulates a clock for ITime, where Now moves only when Advance is called and each move raises a
 * private event. Every ManualTimer subscribes to that event and checks Now against its next due
 * time. Callbacks therefore run synchronously on the thread that calls Advance.
 */
using System;

namespace Jalmetec.Service.Utils
{
    public sealed class FakeTime : ITime
    {
        public FakeTime()
        {
        }

        public FakeTime(DateTime initial)
        {
            Now = initial;
        }

        /// <summary>
        /// Now is updated before the event is raised, so every timer sees the new time. A negative
        /// increment moves the clock back.
        /// </summary>
        public void Advance(TimeSpan increment)
        {
            Now += increment;
            TimeChanged?.Invoke();
        }

        public void Advance(TimeSpan increment, int count)
        {
            // Raises one event per step, so a count of 3 gives three checks, and zero or a
            // negative count gives none.
            while (--count >= 0)
            {
                Advance(increment);
            }
        }

        public DateTime Now { get; private set; }
        public ITimer CreateTimer(Action callback, TimeSpan dueTime, TimeSpan period)
        {
            return new ManualTimer(this, callback, dueTime, period);
        }

        public ITimer CreateTimer<TState>(Action<TState> callback, TState state, TimeSpan dueTime, TimeSpan period)
        {
            // The state is captured in a closure, so ManualTimer only needs a parameterless
            // callback.
            return new ManualTimer(this, () => callback(state), dueTime, period);
        }

        private event Action TimeChanged;

        public sealed class ManualTimer : ITimer
        {
            public ManualTimer(FakeTime owner, Action callback, TimeSpan dueTime, TimeSpan period)
            {
                _owner = owner;
                _callback = callback;
                Change(dueTime, period);
                _owner.TimeChanged += CheckTimeHasCome;
            }

            public void Change(TimeSpan dueTime, TimeSpan period)
            {
                // An infinite due time only disables the timer, and the earlier next time and
                // period stay stored.
                if (dueTime == System.Threading.Timeout.InfiniteTimeSpan)
                {
                    _disabled = true;
                }
                else
                {
                    _next = _owner.Now + dueTime;
                    _period = period.Ticks;
                    _disabled = false;
                }

                // A due time of zero or less runs the callback immediately, inside Change and
                // therefore inside the constructor.
                CheckTimeHasCome();
            }

            private void CheckTimeHasCome()
            {
                if (_disabled)
                {
                    return;
                }

                var now = _owner.Now;
                if (now < _next)
                {
                    return;
                }

                if (_period > 0)
                {
                    // Missed periods are skipped, but the callback runs only once. For example,
                    // with next at 10s, a period of 3s and now at 17s, 7s/3s gives 2, so next
                    // becomes 10s+9s=19s.
                    var passedPeriods = (now - _next).Ticks / _period;
                    _next = _next.AddTicks(_period * (passedPeriods + 1));
                }
                else
                {
                    // Zero or negative period means one-shot: the timer goes off before the
                    // callback and stays off until Change is called again, also from the callback.
                    _disabled = true;
                }
                _callback();
            }

            public void Dispose()
            {
                _disabled = true;
            }

            private readonly FakeTime _owner;
            private readonly Action _callback;
            private DateTime _next;
            private long _period;
            private bool _disabled;
        }
    }
}
