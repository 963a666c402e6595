using System.Diagnostics;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.OsPatching {
  /// <summary>
  /// OS Patch Management rule.
  /// </summary>
  [DebuggerDisplay( "{" + nameof(Action) + "} {" + nameof( Type ) + "} {" +
                    nameof( Value ) + "} ({" + nameof( DeferralDays ) + "})" )]
  [DataContract]
  public class OsPatchRule {
    /// <summary>
    /// Rule Type: Classification or KB number
    /// </summary>
    [DataMember( Name = "type" )]
    public OsPatchRuleType? Type { get; set; }
    /// <summary>
    /// Value. A list of classifications separated by comma (,) or KB numbers.
    /// </summary>
    /// <value>The value.</value>
    [DataMember( Name = "value" )] public string Value { get; set; }
    /// <summary>
    /// Rule Action: Install or Ignore
    /// </summary>
    [DataMember( Name = "action" )] public OsPatchRuleAction? Action { get; set; }
    /// <summary>
    /// Deferral Days.
    /// </summary>
    [DataMember( Name = "deferral_days" )]
    public int? DeferralDays { get; set; }
  }
}
