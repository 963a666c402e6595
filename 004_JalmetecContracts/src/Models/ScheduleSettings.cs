/*
 * Describes a recurrence with a frequency, day and month-day rules, an interval and an optional
 * start-to-end time window, and compares schedules by value.
 */
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class ScheduleSettings : IEquatable<ScheduleSettings>
    {
        [DataMember(Name = "freq")]
        [JsonConverter( typeof ( StringEnumSafeConverter ) )]
        public Freq Freq { get; set; }

        [DataMember(Name = "byday")]
        public string ByDay { get; set; }

        [DataMember( Name = "bymonthday" )]
        public string ByMonthDay { get; set; }

        [DataMember(Name = "interval")]
        public string Interval { get; set; }

        [DataMember( Name = "window" )]
        public WindowSettings Window { get; set; }

        [DataContract]
        [JsonConverter( typeof ( WindowSettingsConverter ) )]
        public class WindowSettings
        {
            [DataMember(Name = "start")]
            public TimeSpan Start { get; set; }

            [DataMember(Name = "end")]
            public TimeSpan End { get; set; }
        }

        /// <summary>
        /// A null argument gives false and the same reference gives true. Otherwise the windows
        /// match when both are null, are the same object, or have equal Start and End. One null
        /// window against a set one fails, because the nullable Start comparison sees null against
        /// a value. Freq and the three strings must also match exactly.
        /// </summary>
        public bool Equals( ScheduleSettings other )
        {
            if ( other == null )
            {
                return false;
            }

            return ReferenceEquals( this, other ) ||
              !( !(ReferenceEquals( other.Window, Window ) ||
                    ( other.Window?.Start == Window?.Start && other.Window?.End == Window?.End )) ||
                    other.Freq != Freq || other.Interval != Interval || other.ByDay != ByDay || other.ByMonthDay != ByMonthDay );
        }
    }
}
