/*
 * A named event-log policy holding a mutable list of triggers, equatable to other policies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;

namespace Jalmetec.Contracts.Models
{
    public interface IEventLogPolicy : IEquatable<IEventLogPolicy>
    {
        string Name { get; }
        IList<EventLogTrigger> Queries { get; }
    }
}
