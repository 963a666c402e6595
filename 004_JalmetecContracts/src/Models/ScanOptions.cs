/*
 * Holds scan flags and a numeric scan type under the silent, scan_type and quarantine keys,
 * implementing IScanOptions.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
	[DataContract]
	public class ScanOptions : IScanOptions
	{
	    [DataMember( Name = "silent" )]
	    public bool Silent { get; set; }

	    [DataMember( Name = "scan_type" )]
	    public int ScanType { get; set; }

	    [DataMember( Name = "quarantine" )]
	    public bool Quarantine { get; set; }
	}
}
