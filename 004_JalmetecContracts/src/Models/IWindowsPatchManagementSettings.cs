namespace Jalmetec.Contracts.Models;

public interface IWindowsPatchManagementSettings
{
    /// <summary>
    /// "true" or "false"; the handler reads it with Convert.ToBoolean.
    /// </summary>
    string? Activate { get; }

    IWindowsPatchManagementSchedule? Schedule { get; }
}
