/*
 * Abstract data-contract base holding settings shared by monitors: which process or service state
 * raises an alert, how many minutes to wait before alerting, whether CPU and memory usage are
 * watched, optional resource thresholds and the response to take.
 */
using System.Runtime.Serialization;
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models.ResourceMonitoring
{
    [DataContract]
    public abstract class MonitorBase
    {
        /// <summary>
        /// Read and written through StringEnumSafeConverter when Newtonsoft.Json handles this type.
        /// </summary>
        [DataMember(Name = "alert_if")]
        [JsonConverter(typeof(StringEnumSafeConverter))]
        public ProcessServiceState AlertIf { get; set; }
        
        [DataMember(Name = "id")]
        public int Id { get; set; }
        
        [DataMember(Name = "name")]
        public string? Name { get; set; }
        
        /// <summary>
        /// A double, so fractional minutes are accepted.
        /// </summary>
        [DataMember(Name = "alert_after_minutes")]
        public double AlertAfterMinutes { get; set; }
        
        [DataMember(Name = "monitor_cpu_usage")] 
        public bool MonitorCpuUsage { get; set; }

        [DataMember(Name = "monitor_memory_usage")] 
        public bool MonitorMemoryUsage { get; set; }
        
        /// <summary>
        /// Nullable, so a payload may leave thresholds out.
        /// </summary>
        [DataMember(Name = "resource_thresholds")]
        public ResourceThresholds? ResourceThresholds { get; set; }
        
        [DataMember(Name = "response")]
        public DetectionResponse Response { get; set; }
    }
}
