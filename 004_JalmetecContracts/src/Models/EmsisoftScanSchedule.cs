using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models
{
    /// <summary>
    /// One scheduled Emsisoft scan. The server sends every value as a string ("1"/"0" for the
    /// flags), which EmsisoftScanScheduleConverter reads.
    /// </summary>
    [DataContract]
    [JsonConverter(typeof(EmsisoftScanScheduleConverter))]
    public class EmsisoftScanSchedule
    {
        public enum ScanFrequency
        {
            None = 0,
            Daily = 1,
            Weekly = 2
        }

        public enum ScanType
        {
            None = 0,
            Quick = 1,
            Malware = 2,
            Custom = 3
        }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "freq")]
        public ScanFrequency Frequency { get; set; }

        [DataMember(Name = "scan_type")]
        public ScanType Type { get; set; }

        /// <summary>
        /// Day of the week of a weekly scan.
        /// </summary>
        [DataMember(Name = "week_day")]
        public int WeekDay { get; set; }

        /// <summary>
        /// Hour of the day the scan starts.
        /// </summary>
        [DataMember(Name = "day_hour")]
        public int DayHour { get; set; }

        [DataMember(Name = "quarantine")]
        public bool Quarantine { get; set; }

        [DataMember(Name = "silent")]
        public bool Silent { get; set; }
    }
}
