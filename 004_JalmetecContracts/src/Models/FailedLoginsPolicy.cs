using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class FailedLoginsPolicy
    {
        /// <summary>
        /// If any one user attempts to login and fails this many times within DurationQuantity,
        /// raise an alert
        /// </summary>
        [DataMember(Name = "failed_login_quantity")]
        public int? FailedLoginQuantity { get; set; }
        
        [DataMember(Name = "duration_quantity")]
        public double? DurationQuantity { get; set; }

        [DataMember(Name = "duration_kind")]
        public FailedLoginDurationKind? DurationKind { get; set; }
    }
}
