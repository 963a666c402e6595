using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models {
    [DataContract]
    public class AlertOnUsage {
        /// <summary>
        /// The time period in seconds that the usage must remain at Percent or above to
        /// trigger an alert
        /// </summary>
        [DataMember(Name = "time")]
        public int PeriodInSec { get; set; }

        /// <summary>
        /// The real-time percent usage value at which the policy should start evaluating resource usage
        /// </summary>
        [DataMember(Name = "percent")]
        public int Percent { get; set; }
    }
}
