/*
 * Read-only contract for per-device settings; no member has a setter.
 */
using System.Collections.Generic;

namespace Jalmetec.Contracts.Models
{
	/// <summary>
	/// Settings information received from Brinefen API
	/// </summary>
	public interface IDevice
	{
		bool Active { get; }
		/// <summary>
		/// Both lists are exposed as mutable List instances, so contents can change despite the
		/// getter-only property.
		/// </summary>
		List<string> RequestableAlerts { get; }
		string CustomerName { get; }
		string CustomerEmail { get; }
		string InstallDate { get; }
		string CustomerPhoneNumber { get; }
		string Language { get; }
		string Uuid { get; }
		string ComputerUuid { get; }
		int TimeTriggerInterval { get; }
		List<string> Messages { get; }
		bool Reboot { get; }
		BrinefenOptions BrinefenOptionStorage { get; }
	}
}
