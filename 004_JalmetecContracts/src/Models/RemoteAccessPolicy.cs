using System.Diagnostics;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models {
    [DataContract]
    public class RemoteAccessPolicy {
        [DataMember(Name = "enabled")] public bool Enabled { get; set; }

        [DataMember(Name = "attended_access")] public bool AttendedAccess { get; set; }

        /// <summary>
        ///   0 - always allow, no user notification
        ///   1 - notify the user and wait for acceptance
        ///   2 - require a password to be entered by the system user
        ///   3 - allow only basic viewing
        ///   4+ - same as 1
        /// </summary>
        [DataMember(Name = "attended_access_permission_mode")] public int? AttendedAccessMode { get; set; }

        [DataMember(Name = "rmm_code")] public string RmmCode { get; set; }

        [DataMember(Name = "streamer_password_ttl")] public int StreamerPasswordTtlSeconds { get; set; }

        [DataMember(Name = "splashtop_mac_streamer_url")]
        public string SplashtopMacStreamerUrl { get; set; }

        [DataMember(Name = "splashtop_windows_streamer_url")]
        public string SplashtopWindowsStreamerUrl { get; set; }

        /// <summary>
        /// <seealso cref="AttendedAccessMode"/>
        /// </summary>
        /// <returns>The mode configured on the device, or if unset, the default attended access mode (1)</returns>
        [DebuggerStepThrough]
        public int GetRequestPermission() {
            if (!AttendedAccess) {
                return 0;
            }
            // If permission mode is null or outside [0, 3], use the default mode (1)
            var mode = this.AttendedAccessMode ?? 1;

            return mode >= 0 && mode <= 3 ? mode : 1;
        }
    }
}
