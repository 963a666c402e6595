/*
 * Plain holder for a URL and an alert-limiter flag, without data-contract attributes.
 */
namespace Jalmetec.Contracts.Models
{
	public class Settings : ISettings
	{
		public string Url { get; set; }
		public bool AlertLimiter { get; set; }
	}
}
