/*
 * Names a set of event log triggers. Equality and hashing depend only on Name, so two policies
 * with the same name but different queries count as equal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class EventLogPolicy: IEquatable<EventLogPolicy>
    {
        /// <summary>
        /// Null arguments become an empty name and an empty list, so a constructed policy starts
        /// with non-null members.
        /// </summary>
        public EventLogPolicy(string name, IEnumerable<EventLogTrigger> queries)
        {
            Name = name ?? "";
            Queries = queries ?? new List<EventLogTrigger>();
        }

        /// <summary>
        /// The friendly name of the policy
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; private set; }

        [DataMember(Name = "queries")]
        public IEnumerable<EventLogTrigger> Queries { get; private set; }

        public bool Equals(EventLogPolicy other)
        {
            return other != null && string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj) {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires exactly the same runtime type, so a subclass instance never equals a base
            // instance.
            return obj.GetType() == GetType() && Equals((EventLogPolicy) obj);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
