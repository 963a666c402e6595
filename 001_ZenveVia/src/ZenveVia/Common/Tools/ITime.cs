using System;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// The clock and timers in one, so code can be run against a test clock.
    /// </summary>
    public interface ITime : ITimeSource, ITimerFactory
    {
        DateTime UtcNow { get; }
    }

    public interface ITimeSource
    {
        DateTime Now { get; }
    }

    public interface ITimerFactory
    {
        ITimer CreateTimer(Action callback, TimeSpan dueTime, TimeSpan period);
        ITimer CreateTimer<TState>(Action<TState> callback, TState state, TimeSpan dueTime, TimeSpan period);
    }

    /// <summary>
    /// Change follows System.Threading.Timer: InfiniteTimeSpan as due time stops the timer.
    /// </summary>
    public interface ITimer : IDisposable
    {
        void Change(TimeSpan dueTime, TimeSpan period);
    }
}
