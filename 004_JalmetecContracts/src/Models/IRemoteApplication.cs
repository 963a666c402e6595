namespace Jalmetec.Contracts.Models
{
	/// <summary>
	/// Remote application information received from Brinefen API
	/// </summary>
	public interface IRemoteApplication
	{
		/// <summary>
		/// All members are read-only strings.
		/// </summary>
		string Title { get; }
		string Application { get; }
		string Type { get; }
	}
}
