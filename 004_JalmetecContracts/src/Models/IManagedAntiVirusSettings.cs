using System.Collections.Generic;

namespace Jalmetec.Contracts.Models
{
	/// <summary>
	/// Managed antivirus settings received from Brinefen API
	/// </summary>
	public interface IManagedAntiVirusSettings
	{
		bool Scan { get; }
		bool DifferentLicense { get; }
		bool RealTimeProtection { get; }
		bool AntiPhishing { get; }
		string ScanSchedule { get; }
		string License { get; }
		string InstallerURL { get; }
		string InstallerURL_32 { get; }
		string InstallerURL_64 { get; }
		bool? Enabled { get; }
		bool CustomLicense { get; }
		List<int> EamSettings { get; }
		ScanOptions ScheduleOptions { get; }
		ScanOptions ScanOptions { get; }
	}
}
