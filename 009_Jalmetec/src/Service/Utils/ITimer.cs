/*
 * A disposable timer whose due time and period can be reset through Change.
 */
using System;

namespace Jalmetec.Service.Utils
{
    public interface ITimer : IDisposable
    {
        void Change(TimeSpan dueTime, TimeSpan period);
    }
}
