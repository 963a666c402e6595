/*
 * Wraps a single MwdScanType value under the scan_type key.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class WindowsDefenderScanOptions : IWindowsDefenderScanOptions
    {
        [DataMember( Name = "scan_type" )]
        public MwdScanType ScanType { get; set; }
    }
}
