namespace Jalmetec.Contracts.Models
{
	public interface IRequiredFile
	{
		string URL { get; }
		string Destination { get; }
	}
}
