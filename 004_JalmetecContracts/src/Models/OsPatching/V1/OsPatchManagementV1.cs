using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.OsPatching.V1 {
  [DataContract]
  public class OsPatchManagementV1 {
    public const int DefaultInstalledPatchThresholdInMonths = 24;

    /// <summary>
    /// Gets or sets a list of KB identifiers to be excluded from patch management on all policies.
    /// </summary>
    [DataMember( Name = "kb_exclusion_list" )]
    public string[] KbExclusionList { get; set; }

    /// <summary>
    /// Gets or sets the list of OsPatch management policies.
    /// </summary>
    [DataMember( Name = "os_patch_policies" )]
    public OsPatchPolicyV1[] OsPatchPolicies { get; set; }

    /// <summary>
    /// Gets or sets the number of months considered to check for installed patches.
    /// Zero or null means the default value is to be used, and a negative value
    /// means do not ignore anything.
    /// </summary>
    [DataMember(Name = "installed_patch_threshold_in_months")]
    public int? InstalledPatchThresholdInMonths { get; set; } = DefaultInstalledPatchThresholdInMonths;
  }
}
