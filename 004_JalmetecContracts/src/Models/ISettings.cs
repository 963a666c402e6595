namespace Jalmetec.Contracts.Models
{
	/// <summary>
	/// The service's own settings: the server URL and whether alerts are limited.
	/// </summary>
	public interface ISettings
	{
		string Url { get; }
		bool AlertLimiter { get; }
	}
}
