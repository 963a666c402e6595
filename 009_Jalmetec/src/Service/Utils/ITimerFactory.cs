/*
 * Creates timers from a callback, with an optional state argument, plus an initial due time and a
 * repeat period.
 */
using System;

namespace Jalmetec.Service.Utils
{
    public interface ITimerFactory
    {
        ITimer CreateTimer(Action callback, TimeSpan dueTime, TimeSpan period);
        ITimer CreateTimer<TState>(Action<TState> callback, TState state, TimeSpan dueTime, TimeSpan period);
    }
}
