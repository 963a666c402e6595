/*
 * Exposes the current time, which SystemTime reads from the clock and FakeTime from its stored
 * value.
 */
using System;

namespace Jalmetec.Service.Utils
{
    public interface ITimeSource
    {
        DateTime Now { get; }
    }
}
