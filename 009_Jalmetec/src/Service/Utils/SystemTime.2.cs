using System;
using System.Threading;

namespace Jalmetec.Service.Utils
{
    /// <summary>
    /// Split from timer creation so code that only reads the clock can take the smaller interface.
    /// </summary>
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
