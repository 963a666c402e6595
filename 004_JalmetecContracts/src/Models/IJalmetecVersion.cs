namespace Jalmetec.Contracts.Models
{
    public interface IJalmetecVersion
    {
        string Version { get; }
    }
}
