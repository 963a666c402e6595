/*
 * Holds percentage limits for CPU and memory usage, each paired with a number of minutes, read
 * from snake_case JSON keys.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  [DataContract]public class ResourceThresholds {
    [DataMember( Name = "cpu_minutes" )]
    public double CpuMinutes { get; set; }

    [DataMember( Name = "cpu_percent" )]
    public double CpuPercent { get; set; }

    [DataMember( Name = "memory_minutes" )]
    public double MemoryMinutes { get; set; }

    [DataMember( Name = "memory_percent" )]
    public double MemoryPercent { get; set; }
  }
}
