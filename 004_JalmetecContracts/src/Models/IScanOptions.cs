namespace Jalmetec.Contracts.Models
{
	public interface IScanOptions
	{
		bool Silent { get; }
		int ScanType { get; }
		bool Quarantine { get; }
	}
}
