namespace Jalmetec.Contracts.Models.ResourceMonitoring {
  /// <summary>
  /// The state of a monitored process or service that raises the alert.
  /// </summary>
  public enum ProcessServiceState {
    Unknown = 0,
    Running = 1,
    NotRunning = 2
  }

  public enum ResponseAction {
    None = 0,
    Start = 1,
    Restart = 2,
    Kill = 3
  }

  /// <summary>
  /// What a ResourceState has detected about its resource.
  /// </summary>
  public enum DetectionType {
    State = 0,
    Cpu = 1,
    Memory = 2
  }
}
