/*
 * Persisted snapshot of patch state: the known updates plus the timestamps of the last change, the
 * last publish and the last update check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Jalmetec.Service.Services.OsPatch.NativeApi
{
    public class OsPatchState : IEquatable<OsPatchState>
    {
        /// <summary>
        /// A null or missing list becomes an empty one, so Updates is non-null after construction,
        /// including JSON deserialisation.
        /// </summary>
        [JsonConstructor]
        public OsPatchState(List<NativeUpdateInfo> updates = null)
        {
            Updates = updates ?? new List<NativeUpdateInfo>();
        }

        public DateTime? LastChangeDateTime { get; set; }

        public DateTime? LastPublishDateTime { get; set; }

        public DateTime? LastCheckForUpdatesDateTime { get; set; }

        public List<NativeUpdateInfo> Updates { get; set; }

        
        public bool Equals(OsPatchState other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Updates are compared in order with default equality, which for NativeUpdateInfo is
            // reference identity, not its field-by-field EqualityComparer.
            return Updates.SequenceEqual(other.Updates) && LastChangeDateTime == other.LastChangeDateTime && LastPublishDateTime == other.LastPublishDateTime && LastCheckForUpdatesDateTime == other.LastCheckForUpdatesDateTime;
        }
    }
}
