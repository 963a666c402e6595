/*
 * Data contracts for policy settings: empty Jalmetec options, low-disk thresholds, RMM alert
 * settings, PowerShell script runs, Splashtop, Brinefen contact and Threatdown options, and a
 * Device shape for the device policy. ValidationModelBase adds DataAnnotations checking for models
 * that derive from it. Some members carry serialization or logging attributes: DeployCode is
 * marked for encrypted concealment, and the Threatdown installer URLs are logged without their
 * query strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Destructurama.Attributed;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Serialization;

namespace Jalmetec.Contracts.Models
{
    /// <summary>
    /// Has no members, so it carries no data of its own.
    /// </summary>
    [DataContract]
    public class JalmetecOptions
    {
    }

    [DataContract]
    public class LowHddSpaceThresholdDto
    {
        [DataMember(Name = "drive")]
        public string Drive { get; set; }

        [DataMember(Name = "kind")]
        public ThresholdKind Kind { get; set; }

        [DataMember(Name = "value")]
        public decimal Value { get; set; }
    }

    [DataContract]
    public class RmmAlertPolicy
    {
        /// <summary>
        /// Whether significant changes to the Windows license info of the host machine should raise
        /// an alert
        /// </summary>
        [DataMember(Name = "windows_license_trigger_enabled")]
        public bool WindowsLicenseTriggerEnabled { get; set; }

        /// <summary>
        /// Set to a valid FailedLoginsPolicy to raise an alert for failed login attempts
        /// </summary>
        [DataMember(Name = "failed_logins_policy")]
        public FailedLoginsPolicy FailedLoginsPolicy { get; set; }
    }


    /// <summary>
    /// The data members have no Name, so they serialize under the property names as written, such
    /// as 'Script' and 'Timeout'.
    /// </summary>
    [DataContract]
    public class PowerShellScript
    {
        [DataMember]
        public string Script { get; set; }
        
        [DataMember]
        public string[] Modules { get; set; }

        [DataMember]
        public Dictionary<string, string> Variables { get; set; }

        [DataMember]
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Nullable, so a missing limit stays null rather than 0.
        /// </summary>
        [DataMember]
        public int? OutputSizeLimit { get; set; }
    }
}

namespace Jalmetec.Contracts.Models {
    [DataContract]
    public class SplashtopOptions {
        /// <summary>
        /// Serialized names differ from the property names here; for example, Enabled maps to
        /// 'install_byo_splashtop'.
        /// </summary>
        [DataMember(Name="install_byo_splashtop")]
        public bool Enabled { get; set; }
        
        [DataMember(Name="installer_byo_splashtop")]
        public string? InstallerUrl { get; set; }

        /// <summary>
        /// This is the only member of the class that carries the encryption concealment attribute.
        /// </summary>
        [JsonConceal(ConcealmentTactic.Encrypt)]
        [DataMember(Name="deploy_code_byo_splashtop")]
        public string? DeployCode { get; set; }
    }

    [DataContract]
    public class BrinefenContact {
        [DataMember(Name = "name")]
        public string? Name { get; set; }

        [DataMember(Name = "email")]
        public string? Email { get; set; }

        [DataMember(Name = "phone")]
        public string? Phone { get; set; }
    }

    [DataContract]
    public class ThreatdownOptions
    {        
        [DataMember(Name="enabled")]
        public bool Enabled { get; set; }

        [DataMember(Name="site_id")]
        public string? SiteId { get; set; }

        [LogUrlSansQuery]
        [DataMember(Name="installer_url_x64")]
        public string? InstallerUrlX64 { get; set; }

        [LogUrlSansQuery]
        [DataMember(Name="installer_url_arm64")]
        public string? InstallerUrlArm64 { get; set; }

        [LogUrlSansQuery]
        [DataMember(Name="installer_url_x86")]
        public string? InstallerUrlX86 { get; set; }
    }

    [DataContract]
    public class ValidationModelBase
    {
        /// <summary>
        /// Runs Validator.TryValidateObject with validateAllProperties set to true, so every
        /// DataAnnotations attribute on the properties is checked, not only Required. Results is a
        /// fresh list filled with the failures, and the method returns true when none were found.
        /// </summary>
        public bool Validate(out List<ValidationResult> results)
        {
            // The context is built on this instance, so the attributes checked are the ones on the
            // runtime derived type.
            var validationContext = new ValidationContext(this);
            results = new List<ValidationResult>();
            return Validator.TryValidateObject(this, validationContext, results, true);
        }
    }

    #region These are used to deserialize the device policy specifically.

    [DataContract]
    public class Device
    {
        [DataMember(Name = "active")]
        public bool Active { get; set; }

        /// <summary>
        /// Both option objects start as empty instances, so a Device created with new has non-null
        /// option storage.
        /// </summary>
        [DataMember(Name = "brinefen_options")]
        public BrinefenOptions BrinefenOptionStorage { get; set; } = new BrinefenOptions();

        [DataMember(Name = "jalmetec_options")]
        public JalmetecOptions JalmetecOptionsStorage { get; set; } = new JalmetecOptions();

        [DataMember(Name="requestable_alerts")]
        public List<string> RequestableAlerts { get; set; }

        [DataMember(Name = "customer_name")]
        public string CustomerName { get; set; }

        [DataMember(Name = "customer_email")]
        public string CustomerEmail { get; set; }

        /// <summary>
        /// Kept as raw text; no date parsing happens in this type.
        /// </summary>
        [DataMember(Name = "install_date")]
        public string InstallDate { get; set; }

        [DataMember(Name = "customer_phone_number")]
        public string CustomerPhoneNumber { get; set; }

        [DataMember(Name = "language")]
        public string Language { get; set; }

        [DataMember(Name = "uuid")]
        public string Uuid { get; set; }

        [DataMember(Name = "computer_uuid")]
        public string ComputerUuid { get; set; }

        [DataMember(Name = "time_trigger_interval")]
        public int TimeTriggerInterval { get; set; }

        [DataMember(Name = "messages")]
        public List<string> Messages { get; set; }

        [DataMember(Name = "reboot")]
        public bool Reboot { get; set; }
    }

    #endregion
}
