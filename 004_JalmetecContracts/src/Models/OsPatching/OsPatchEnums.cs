namespace Jalmetec.Contracts.Models.OsPatching {
  /// <summary>
  /// What OsPatchRule.Value lists: classifications or KB numbers.
  /// </summary>
  public enum OsPatchRuleType {
    None = 0,
    Classification = 1,
    Kb = 2
  }

  public enum OsPatchRuleAction {
    None = 0,
    Install = 1,
    Ignore = 2
  }

  /// <summary>
  /// Whether a patch run reboots the machine; None for no reboot.
  /// </summary>
  public enum WindowsPatchRebootType {
    None = 0,
    IfNeeded = 1,
    Always = 2
  }
}
