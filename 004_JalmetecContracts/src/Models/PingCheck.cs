/*
 * Mirrors a ping-check record with its identity, owner ids, timestamps, target host and timing
 * values. It can also decide whether two records describe the same check configuration.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class PingCheck
    {
        [DataMember( Name = "id" )]
        public int Id { get; set; }

        [DataMember( Name = "name" )]
        public string Name { get; set; }

        [DataMember( Name = "slug" )]
        public string Slug { get; set; }

        [DataMember( Name = "asset_id" )]
        public int AssetId { get; set; }

        [DataMember( Name = "account_id" )]
        public int AccountId { get; set; }

        [DataMember( Name = "check_type" )]
        public string CheckType { get; set; }

        [DataMember( Name = "created_at" )]
        public DateTime CreatedAt { get; set; }

        [DataMember( Name = "updated_at" )]
        public DateTime UpdatedAt { get; set; }

        [DataMember( Name = "alarm_after" )]
        public int AlarmAfter { get; set; }

        [DataMember( Name = "schedule_every_seconds" )]
        public int ScheduleValue { get; set; }

        [DataMember( Name = "remote_host" )]
        public string RemoteHost { get; set; }

        [DataMember( Name = "re_arm_after" )]
        public int ReArmAfter { get; set; }

        /// <summary>
        /// Returns false for a null argument. Otherwise it compares Id, Name, CheckType, RemoteHost
        /// and the three timing integers, matching text ordinally and case-sensitively, with two
        /// nulls counting as equal. Slug, AssetId, AccountId and both timestamps are ignored, so a
        /// copy that differs only in UpdatedAt still matches. A RemoteHost of "Host1" against
        /// "host1" does not match.
        /// </summary>
        public bool HasSameConfiguration( PingCheck other )
        {
            if ( other == null )
            {
                return false;
            }

            return Id == other.Id
                && string.Equals( Name, other.Name, StringComparison.Ordinal )
                && string.Equals( CheckType, other.CheckType, StringComparison.Ordinal )
                && string.Equals( RemoteHost, other.RemoteHost, StringComparison.Ordinal )
                && ScheduleValue == other.ScheduleValue
                && AlarmAfter == other.AlarmAfter
                && ReArmAfter == other.ReArmAfter;
        }
    }
}
