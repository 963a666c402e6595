namespace Jalmetec.Contracts.Models
{
	/// <summary>
	/// Links to web pages or protocol handlers for custom system tray menu items received from the Brinefen API.
	/// </summary>
	public interface ISystemTrayMenuItem
	{
		int Id { get; }
		int Position { get; }
		/// <summary>
		/// May hold a web address or a protocol handler link, not only http.
		/// </summary>
		string URL { get; }
		string Title { get; }
		string MenuType { get; }
	}
}
