namespace Jalmetec.Service.Utils
{
    /// <summary>
    /// A clock that also makes timers, so one object can be swapped for the fake in tests.
    /// </summary>
    public interface ITime : ITimeSource, ITimerFactory
    {
    }
}
