/*
 * Holds runtime state for one monitored resource: its name, whether it may be killed or restarted,
 * the CPU and memory performance counters for it, the last percentages read, and state for each
 * detection type.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;

namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  public class ResourceState {
    public ResourceState( string resourceName, bool shouldKillOrRestart ) {
      ResourceName = resourceName;
      ShouldKillOrRestart = shouldKillOrRestart;
    }

    public List<PerformanceCounter> CpuCounters { get; set; } = new List<PerformanceCounter>();
    /// <summary>
    /// Get-only and concurrent, so entries can be added or updated from several threads, but the
    /// dictionary itself is never replaced.
    /// </summary>
    public ConcurrentDictionary<DetectionType, DetectionState> DetectionStates { get; }
      = new ConcurrentDictionary<DetectionType, DetectionState>();

    public List<PerformanceCounter> MemoryCounters { get; set; } = new List<PerformanceCounter>();
    public double LastCpuPercent { get; set; }
    public double LastMemoryPercent { get; set; }
    public string ResourceName { get; set; }
    public bool ShouldKillOrRestart { get; set; }
  }
}
